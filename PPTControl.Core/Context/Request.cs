/*
 * Splits a request string of the form prog.proc?key=value&key2 into Prog, Proc and a query
 * collection. For example, ppt.open?path=a%20b&x gives Prog "ppt", Proc "open", path "a b", and x
 * with an empty value.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
namespace PPTControl.Core.Context
{
    public class Request
    {
        public Request(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentNullException("Request: url parameters can't be empty");
            }
            
            this.Query = new NameValueCollection();
            init(url);
        }

        private void init(string url)
        {
            string program = url;
            if (url.IndexOf("?") > 0)
            {
                program = url.Substring(0, url.IndexOf('?'));
            }
            // The dot test runs on the whole string, so a dot only in the query still splits the
            // part before "?". If that part has no dot, Prog and Proc stay null; from a.b.c only a
            // and b are kept.
            if (url.IndexOf('.') > 0)
            {
                var arr = program.Split('.');
                if (arr.Length >= 2)
                {
                    Prog = arr[0];
                    Proc = arr[1];
                }
            }
            if (url.IndexOf('?') > 0)
            {
                string query = url.Substring(url.IndexOf('?') + 1);
                if (!string.IsNullOrEmpty(query))
                {
                    var pieces = query.Split('&').ToList();
                    pieces.ForEach((param) =>
                    {
                        if (!string.IsNullOrEmpty(param))
                        {
                            var kv = param.Split('=');
                            if (kv.Length >= 2)
                            {
                                // The value is everything after the first "=", URL-decoded, so
                                // k=b=c gives "b=c". Keys are not decoded, and a repeated key
                                // collects all of its values.
                                Query.Add(kv[0], System.Web.HttpUtility.UrlDecode(param.Substring(param.IndexOf("=") + 1)));
                            }
                            else if(kv.Length==1)
                            {
                                Query.Add(kv[0], string.Empty);
                            }
                        }                        
                    });
                }
            }            
        }

        public NameValueCollection Query
        {
            get; private set;
        }

        public string Prog
        {
            get; private set;
        }

        public string Proc
        {
            get; private set;
        }
    }
}
