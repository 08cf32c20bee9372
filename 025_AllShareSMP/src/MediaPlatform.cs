/*
 * Wraps the native core in a lazily created singleton that initializes the core once, then starts
 * and stops the server and renderer control points together. Construction runs Initialize before
 * building the control points. Start and Stop serialize on one lock and skip repeat calls using
 * IsRunning. Dispose stops and disposes both control points and then terminates the core.
 */
using System;
using System.Runtime.InteropServices;
using Native = AllShare.SMP.Native;

namespace AllShare.SMP
{
    /// <summary>
    /// Media Platform
    /// </summary>
    public class MediaPlatform : IDisposable
    {
        private static object InstanceLock = new object();
        private static MediaPlatform _Instance = null;

        public MediaServCtrlPnt ServerControlPoint { get; private set; }
        public MediaRndrCtrlPnt RenderControlPoint { get; private set; }

        private bool Initialized = false;

        // flag state for platform is running or not
        public bool IsRunning { get; protected set; }

        public static MediaPlatform Instance
        {
            get
            {
                // Creation happens inside the lock so concurrent first callers share one instance;
                // if the constructor throws, _Instance stays null and the next access tries again.
                lock (InstanceLock)
                {
                    if (_Instance == null)
                    {
                        _Instance = new MediaPlatform();
                    }
                    return _Instance;
                }
            }
        }

        private MediaPlatform()
        {
            // Runs first so a failed native start throws before any control point exists.
            Initialize();

            IsRunning = false;

            RenderControlPoint = new MediaRndrCtrlPnt();
            ServerControlPoint = new MediaServCtrlPnt();
        }

        static object InitLock = new object();
        private void Initialize()
        {
            Win32.OutputDebugString("[SMP] Core Initialize() start");

            lock (InitLock)
            {
                // if core is already initialized
                if(Initialized == true)
                {
                    return;
                }

                string configFilePath = System.Environment.CurrentDirectory;
                configFilePath += ".\\config\\UPnPConfig.xml";

                Native.SMP_ERROR_CODE result = Native.SMPcore.SMPInitializeSMP(configFilePath, 0);

                // initializing is failed.
                if (result != Native.SMP_ERROR_CODE.DERR_NO_ERROR)
                {
                    // Leaves Initialized false; the throw propagates out of the constructor and no
                    // instance is stored.
                    throw new ExternalException("SMPcore");
                }

                Initialized = true;
                Win32.OutputDebugString("[SMP] SMPCore Initialized!");
            }
        }

        private static object StartLock = new object();

        public void Start(string friendlyName)
        {            
            lock (StartLock)
            {
                // if platform is already started
                if ( IsRunning == true)
                {
                    return;
                }

                // If either Start throws, IsRunning stays false, so a later Start call runs both
                // again.
                ServerControlPoint.Start(friendlyName);
                RenderControlPoint.Start(friendlyName);

                IsRunning = true;
            }
        }

        public void Stop()
        {
            lock (StartLock)
            {
                if (IsRunning == false)
                {
                    return;
                }

                ServerControlPoint.Stop();
                RenderControlPoint.Stop();

                IsRunning = false;
            }
        }

        public virtual void Dispose()
        {
            // Takes InitLock and then StartLock inside Stop, so code holding StartLock must not
            // wait on InitLock.
            lock (InitLock)
            {
                Stop();
                ServerControlPoint.Dispose();
                RenderControlPoint.Dispose();

                // Terminates the core only after both control points have been stopped and
                // disposed.
                Native.SMPcore.SMPTerminateSMP();

                IsRunning = false;
                Initialized = false;
            }
        }
    }
}
