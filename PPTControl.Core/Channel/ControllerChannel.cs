/*
 * Sends one request to a controller method chosen by name. The controller is a ControllerBase
 * subclass named Prog plus "Controller", and the method is the one whose ProcAttribute matches
 * Proc; both names match ignoring case. A fresh controller gets the channel's context, its
 * parameterless method runs, and any ActionResult it returns is sent. Resolved types and their
 * method tables are cached in a static pool.
 */
using Microsoft.Office.Interop.PowerPoint;
using PPTControl.Core.Action;
using PPTControl.Core.Context;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PPTControl.Core.Channel
{
    class ControllerChannel : Channel
    {
        //<typename,typeItem>
        static Dictionary<String, TypeItem> typePool = new Dictionary<String, TypeItem>();

        /// <summary>
        /// Only this channel's own assembly is searched; getControllerType scans the list in order
        /// and takes the first match.
        /// </summary>
        List<Assembly> controllerAssemblies = new List<Assembly>();

        internal ControllerChannel(Application app, string url, IRpc rpc)
            : base(app, url, rpc)
        {
            this.controllerAssemblies.Add(this.GetType().Assembly);
        }

        public override void Execute()
        {
            String errMsg = String.Format("Proc[{0}.{1}] could not be execute",context.Request.Prog,context.Request.Proc);
            TypeItem typeItem = this.getTypeItem(context.Request.Prog);
            if (typeItem == null)
            {
                throw new ArgumentException(errMsg);
            }
            MethodInfo info = this.getInfo(typeItem, context.Request.Proc);
            if (info == null)
            {
                throw new ArgumentException(errMsg);
            }
            // A new controller is made for every request, using the type's public parameterless
            // constructor.
            ControllerBase controller = typeItem.ThisType.Assembly.CreateInstance(typeItem.ThisType.FullName) as ControllerBase;
            if (controller == null)
            {
                throw new ArgumentException(errMsg);
            }
            controller.Context = this.context;
            // Called with no arguments, so Proc methods must take none; a void method, or one
            // returning something other than an ActionResult, sends nothing.
            ActionResult result = info.Invoke(controller, null) as ActionResult;
            if (result != null)
            {
                result.Response();
            }
        }

        TypeItem getTypeItem(string typename)
        {
            if (typePool.ContainsKey(typename))
            {
                return typePool[typename];
            }
            // For example, Prog "Slide" looks for a type named SlideController in any casing.
            Type type = getControllerType(String.Format("{0}Controller", typename));
            if (type == null)
            {
                return null;
            }
            TypeItem item = new TypeItem(type);
            typePool.Add(typename, item);
            buildMethods(item);
            return item;
        }

        private void buildMethods(TypeItem typeItem)
        {
            if (typeItem == null || typeItem.ThisType == null)
            {
                return;
            }
            ProcAttribute attr = null;
            Object[] attrs = null;
            if (typeItem.MethodPool == null)
            {
                typeItem.MethodPool = new Dictionary<string, MethodInfo>();
            }
            else
            {
                typeItem.MethodPool.Clear();
            }
            MethodInfo[] methods = typeItem.ThisType.GetMethods();
            foreach (MethodInfo info in methods)
            {
                // GetMethods returns public methods, inherited ones included; passing true also
                // finds a ProcAttribute placed on an overridden base method.
                attrs = info.GetCustomAttributes(typeof(ProcAttribute), true);
                if (attrs == null || attrs.Length == 0)
                {
                    continue;
                }
                attr = attrs[0] as ProcAttribute;
                if (attr == null)
                {
                    continue;
                }
                // Keys are upper-cased, so [Proc("next")] is stored as NEXT; two methods whose
                // names match after upper-casing make Add throw.
                typeItem.MethodPool.Add(attr.Proc.ToUpper(), info);
            }
        }

        MethodInfo getInfo(TypeItem typeItem, String method)
        {
            if (typeItem == null)
            {
                return null;
            }
            // Upper-casing the name matches the keys built in buildMethods, which makes the Proc
            // lookup ignore case.
            method = method.ToUpper();
            if (typeItem.MethodPool.ContainsKey(method))
            {
                return typeItem.MethodPool[method];
            }
            return null;
        }

        /// <summary>
        /// Walks the whole base-type chain, so indirect subclasses count, but ControllerBase itself
        /// does not.
        /// </summary>
        Boolean isSubClassOf(Type type, Type baseType)
        {
            Type temp = type.BaseType;
            while (temp != null)
            {
                if (temp.Equals(baseType))
                {
                    return true;
                }
                temp = temp.BaseType;
            }
            return false;
        }

        Type getControllerType(String typename)
        {
            IEnumerable<Type> types;
            foreach (Assembly controllerAssembly in controllerAssemblies)
            {
                // A candidate must derive from ControllerBase and have a simple name equal to
                // typename, ignoring case; the namespace is not compared.
                types = controllerAssembly.GetTypes().Where(t => isSubClassOf(t, typeof(ControllerBase)) && String.Compare(t.Name, typename, true) == 0);
                if (types == null || types.Count() <= 0)
                {
                    continue;
                }
                return types.First();
            }
            return null;

        }

        internal class TypeItem
        {
            internal Type ThisType;
            internal Dictionary<String, MethodInfo> MethodPool = new Dictionary<string, MethodInfo>();
            public TypeItem(Type t)
            {
                this.ThisType = t;
            }
        }
    }
}
