/*
 * Runs a console host for the PowerPoint file path given as the first argument. It gets a
 * PowerPoint application object by creating one through COM or, if that throws, by taking the
 * running instance. The application and path go to an RpcService, which starts listening before
 * the loop passes each standard-input line to Excute.
 */
using System;
using System.Text;
using PPTControl.Core.Action;
using PPTControl.Core.Channel;
using PPTControl.Core;
using System.Diagnostics;
using Microsoft.Office.Interop.PowerPoint;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;

namespace PPTControl.NodeConsole35
{
    class Program
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr GetWindowThreadProcessId(IntPtr hwnd, out int ID);

        static void Main(string[] args)
        {
            //控制台输出中文
            System.Console.OutputEncoding = Encoding.Default;
            System.Console.InputEncoding = Encoding.Default;
            Microsoft.Office.Interop.PowerPoint.Application pptApp = null;
            string pptPath = string.Empty;
            //输入参数不能为空
            if (args == null || args.Length == 0)
            {
                // Without a path argument the program ends on an unhandled exception before
                // PowerPoint is touched.
                throw new Exception("请输入参数值path，指出该control要操作的PPT路径");
            }
            pptPath = args[0];
            try
            {
                // The inner catch swallows the creation failure so the fallback runs; if the
                // fallback also throws, the outer catch reports it and the program returns.
                try
                {
                    pptApp = new Microsoft.Office.Interop.PowerPoint.Application();
                }
                catch (Exception)
                {
                    pptApp = null;
                    System.Console.WriteLine("warn:{0}", "无法使用COM，正在尝试进程对像传输方式");
                }
                //通过进程对象传输方式
                if (pptApp == null)
                {
                    pptApp = (Microsoft.Office.Interop.PowerPoint.Application)Marshal.GetActiveObject("PowerPoint.Application");
                }
            }
            catch (Exception ex)
            {
                //程序初始化失败
                System.Console.WriteLine("error:{0}", ex.Message);
                System.Console.WriteLine("info: Program can't start, please close all PPT at first");
                // Keeps the console open so the error can be read before exit.
                System.Console.ReadKey();
                return;
            }
            //开始监听
            System.Console.WriteLine("info: Start success");
            string recieve = "";
            //创建一个长连接
            using (IRpc rpc = new RpcService(pptApp, pptPath))
            {
                //开启线程监听
                rpc.Listen();
                while (true)
                {
                    recieve = System.Console.ReadLine();
                    // The exact text "exit", or the end of standard input, ends the loop.
                    if (recieve == null || recieve == "exit")
                    {
                        break;
                    }

                    // Catching here keeps one failed command from ending the loop; its message is
                    // reported as an error result instead.
                    try
                    {
                        rpc.Excute(recieve);
                    }
                    catch (Exception ex)
                    {
                        ErrorResult result = new ErrorResult();
                        result.Write(ex.Message);
                        result.Response();
                    }
                }
            }
        }
        /// <summary>
        /// Waits up to 1500 ms for the process to exit, then kills it; an id of 0 is skipped, and
        /// any failure is ignored.
        /// </summary>
        public static void WaitingForPPTKilled(int procID)
        {
            if (procID != 0)
            {
                try
                {
                    Process objProcess = Process.GetProcessById(procID);
                    if (!objProcess.WaitForExit(1500))
                        objProcess.Kill();
                }
                catch (Exception)
                {
                }

            }
        }
    }
}
