/*
 * Serves files from one folder over HTTP. Instance returns the single shared object, and
 * Initialize must run first to set the folder and listener prefixes and to size the thread pool.
 * StartBlockingListener then blocks the calling thread, accepting requests until the listener
 * throws, and hands each request to ProcessHttpRequest on the thread pool. Each response carries
 * the file named by the last segment of the request URL, or a 404 text body if no such file
 * exists, and is always labeled text/xml. The listener and folder are static, so every caller
 * shares them.
 */
namespace AllShareRemote.Server
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Net;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Diagnostics;
    using AllShareRemote.Util;
    using System.IO;

    public class SlideShowServer
    {
        #region Initialize and Start Listener
        private static SlideShowServer instance = null;
        /// <summary>
        /// get instance of singleton
        /// </summary>
        public static SlideShowServer Instance
        {
            get
            {
                lock (typeof(SlideShowServer))
                {
                    if (instance == null)
                    {
                        instance = new SlideShowServer();
                    }
                    return instance;
                }
            }
        }

        #region Variables
        private static string[] ListenerPrefixes = null;
        /// <summary>
        /// Initialize creates this, and StartBlockingListener uses it without a null check.
        /// Starting before Initialize therefore throws NullReferenceException, which the outer
        /// catch logs.
        /// </summary>
        private static HttpListener listener = null;
        private static bool IsReady = true;
        /// <summary>
        /// Initialize replaces this with its folder argument, and requested file names are looked
        /// up in it.
        /// </summary>
        public static string TempFolder = "D:\\";
        public static string TargetFilePath = @"D:\test.xml";
        #endregion



        /// <summary>
        /// initialize all variables for listenr
        /// </summary>
        public void Initialize(string[] prefixes, string folder, int port)
        {
            Logger.Instance.AddLogMessage("SlideShowServer.Initialize(ENTER)");

            TempFolder = folder;

            ListenerPrefixes = prefixes;
            // Each call builds a new listener and drops the reference to any earlier one without
            // stopping it.
            listener = new HttpListener();
            foreach (string s in prefixes)
            {
                listener.Prefixes.Add(s);
            }

            // These limits apply to the whole process's thread pool, not only to this server. With
            // a minimum of 50 workers, up to 50 queued requests can get threads without the pool's
            // injection delay.
            ThreadPool.SetMaxThreads(50, 1000);
            ThreadPool.SetMinThreads(50, 50);

            Logger.Instance.AddLogMessage("SlideShowServer.Initialize(EXIT)");
        }
        /// <summary>
        /// start Blocking listner
        /// </summary>
        public void StartBlockingListener()
        {
            try
            {
                Logger.Instance.AddLogMessage("StartBlockingListener(ENTER)");
                listener.Start();
                // Listener and invalid-operation exceptions, such as those after Stop or Close
                // from another thread, break the loop; any other exception stops and closes the
                // listener at once. Both paths stop and close the listener.
                while (IsReady)
                {
                    
                    try
                    {
                        // blocking until incoming receive
                        HttpListenerContext context = listener.GetContext();

                        // take the responsibility of httpRequest to thread pool
                        ThreadPool.QueueUserWorkItem(ProcessHttpRequest, context);
                    }
                    catch (HttpListenerException ex)
                    {
                        Win32.LogException("HttpListenerException", ex.Message, ex.InnerException);
                        break;
                    }
                    catch (InvalidOperationException ex)
                    {
                        Win32.LogException("InvalidOperationException", ex.Message, ex.InnerException);
                        break;
                    }
                    catch (Exception ex)
                    {
                        Win32.LogException("Unknown Error", ex.Message, ex.InnerException);
                        listener.Stop();
                        listener.Close();
                        return;
                    }
                }
                listener.Stop();
                listener.Close();
            }
            catch (Exception ex)
            {
                Win32.LogException("[SlideServer]", ex.Message, ex.InnerException);
            }
        }

        #endregion

        #region Process Http Request

        /// <summary>
        /// Process httpRequst
        /// </summary>
        /// <param name="listenerContext"></param>
        private void ProcessHttpRequest(object listenerContext)
        {
            try
            {
                Logger.Instance.AddLogMessage("ProcessHttpRequest(ENTER)");
                HttpListenerContext context = (HttpListenerContext)listenerContext;

                // get filename
                string fileName = Path.GetFileName(context.Request.RawUrl);
                string target = Path.Combine(TempFolder, fileName);

                byte[] buffer;

                if (!File.Exists(target))
                {
                    context.Response.StatusCode = 404;
                    buffer = Encoding.UTF8.GetBytes("Fail to send SlideShow List");
                }
                else
                {
                    // send file
                    context.Response.StatusCode = (int)HttpStatusCode.OK;
                    buffer = File.ReadAllBytes(target);
                }

                // The single-string Add splits at the first colon, so the header name is
                // contentFeatures.dlna.org and the rest becomes its value.
                context.Response.Headers.Add("contentFeatures.dlna.org:DLNA.ORG_PN=DIDL_S;SEC.COM_DIDLSIMAGE=1");
                // The content type is text/xml even for the plain-text 404 body.
                context.Response.ContentType = "text/xml";
                context.Response.ContentLength64 = buffer.Length;

                // The whole body is read into memory first, so ContentLength64 matches what is
                // written, and disposing the output stream ends the response.
                using (Stream stream = context.Response.OutputStream)
                {
                    stream.Write(buffer, 0, buffer.Length);
                }
                Logger.Instance.AddLogMessage("ProcessHttpRequest(EXIT)");
            }
            catch (Exception ex)
            {
                // Errors are logged and the worker returns. This includes a file removed between
                // the Exists check and ReadAllBytes.
                Logger.Instance.AddLogException("Fail to process HttpRequest", ex.Message, ex.InnerException);
            }
           
        }

        #endregion
    }
}
