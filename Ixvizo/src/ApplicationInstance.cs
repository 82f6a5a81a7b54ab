using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace Ixvizo
{
    /// <summary>
    /// Defines an instance of an application.
    /// </summary>
    [Obsolete("Do not use yet!!")]
    public sealed class ApplicationInstance
    {
        // Guid of the application
        private static Guid? _appGuid = null;



        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool SetForegroundWindow(IntPtr handle);

        [DllImport("user32.dll", EntryPoint = "ShowWindow", CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool ShowWindow(IntPtr handle, int nCmd);



        /// <summary>
        /// Gets or sets the milliseconds that the initializing thread waits before it assumes that another
        /// instance of the application is already running.
        /// </summary>
        public static int MutexWaitTimeout
        {
            get;
            set;
        }


        /// <summary>
        /// Initializes a new application instance for a single-instance application using the
        /// <see cref="Guid"/> of the entry assembly.
        /// </summary>
        /// <exception cref="UnresolvableApplicationGuidException">
        ///     The application instance failed to obtain the Guid from the entry assembly.
        /// </exception>
        public static ApplicationInstance Create()
        {
            return Create(_ResolveAppGuid());
        }


        /// <summary>
        /// Initializes a new application instance for a single-instance application using the specified
        /// <see cref="Guid"/>.
        /// </summary>
        public static ApplicationInstance Create(Guid applicationGuid)
        {
            // set app guid, since its used in the ctor
            _appGuid = applicationGuid;
            return new ApplicationInstance();
        }


        private static Guid _ResolveAppGuid()
        {
            // try to retrieve GuidAttribute
            GuidAttribute guidAttribute;
            var entryAssembly = Assembly.GetEntryAssembly();

            try
            {
                guidAttribute =
                    entryAssembly
                        .GetCustomAttributes(typeof(GuidAttribute), false)
                            .FirstOrDefault() as GuidAttribute;
            }
            catch (Exception e)
            {
                throw new UnresolvableApplicationGuidException(
                    string.Format(
                        "Failed to get the GuidAttribute of the entry assembly '{0}'.",
                        entryAssembly.FullName
                    ),
                    e
                );
            }


            // check for unavailable GuidAttribute
            if (guidAttribute == null)
            {
                throw new UnresolvableApplicationGuidException(
                    string.Format(
                        "No GuidAttribute was found in the entry assembly '{0}'.",
                        entryAssembly.FullName
                    )
                );
            }


            // try to parse the value
            try
            {
                return new Guid(guidAttribute.Value);
            }
            catch (Exception e)
            {
                throw new UnresolvableApplicationGuidException(
                    string.Format(
                        "The GuidAttribute of the entry assembly '{0}' contains an invalid value.",
                        entryAssembly.FullName
                    ),
                    e
                );
            }
        }



        /// <summary>
        /// Defines an event that is raised when the application encounters an unhandled exception.
        /// The event will only be raised when the application has been called by
        /// <see cref="ApplicationInstance.RunSingle(Action,bool)"/> or
        /// <see cref="ApplicationInstance.RunSingle{TResult}(Func{TResult})"/> with
        /// throwExceptions set to false.
        /// </summary>
        public event EventHandler<ExceptionEventArgs> ApplicationError;

        /// <summary>
        /// Raises the <see cref="ApplicationError"/> event.
        /// </summary>
        private void _OnApplicationError(ExceptionEventArgs args)
        {
            var handler = ApplicationError;

            if (handler != null)
                handler(this, args);
        }




        /// <summary>
        /// Defines an event that is raised when the application is already running and
        /// throwExceptions was set to false.
        /// </summary>
        public event EventHandler AlreadyRunning;

        /// <summary>
        /// Raises the <see cref="AlreadyRunning"/> event.
        /// </summary>
        private void _OnAlreadyRunning(EventArgs e)
        {
            var handler = AlreadyRunning;

            if (handler != null)
                handler(this, e);
        }
        



        /// <summary>
        /// Gets the <see cref="Guid"/> of the application. The property throws a
        /// <see cref="UnresolvableApplicationGuidException"/> when the provided assembly does not have a
        /// <see cref="GuidAttribute"/> set.
        /// </summary>
        /// <exception cref="UnresolvableApplicationGuidException">
        ///     The application instance failed to obtain the Guid from the entry assembly.
        /// </exception>
        public Guid ApplicationGuid
        {
            get
            {
                if (!_appGuid.HasValue)
                    _appGuid = _ResolveAppGuid();


                return _appGuid.Value;
            }
        }



        private ApplicationInstance()
        {
            
        }



        /// <summary>
        /// Runs the application as single-instance application. The specified entry point method is
        /// only invoked when another instance of the application is not already running.
        /// Exceptions that occur in this process are not forwarded to the caller, use 
        /// <see cref="RunSingle(Action,bool)"/> or <see cref="RunSingle{TResult}(Func{TResult},bool)"/> to do so.
        /// </summary>
        /// <param name="entryMethod">
        ///     The entry point method.
        /// </param>
        public void RunSingle(Action entryMethod)
        {
            RunSingle(entryMethod, false);
        }



        /// <summary>
        /// Runs the application as single-instance application. The specified entry point method is
        /// only invoked when another instance of the application is not already running.
        /// </summary>
        /// <param name="entryMethod">
        ///     The entry point method.
        /// </param>
        /// <param name="throwExceptions">
        ///     When this parameter is set to true, exceptions that occur in the actual application
        ///     (the specified entry point method) are forwarded to the caller,
        ///     otherwise the <see cref="ApplicationError"/> and <see cref="AlreadyRunning"/> events
        ///     will be raised in the respective cases.
        /// </param>
        /// <exception cref="ApplicationAlreadyRunningException">
        ///     Another instance of this application is already running.
        /// </exception>
        public void RunSingle(Action entryMethod, bool throwExceptions)
        {
            // wrap action to a func
            RunSingle<Unit>(() =>
            {
                entryMethod();
                return Unit.Value;
            }, throwExceptions);
        }



        /// <summary>
        /// Runs the application as single-instance application. The specified entry point method is
        /// only invoked when another instance of the application is not already running.
        /// Exceptions that occur in this process are not forwarded to the caller, use 
        /// <see cref="RunSingle(Action,bool)"/> or <see cref="RunSingle{TResult}(Func{TResult},bool)"/> to do so.
        /// </summary>
        /// <typeparam name="TResult">
        ///     The type of the return value of the specified entry point method.
        /// </typeparam>
        /// <param name="entryMethod">
        ///     The entry point method.
        /// </param>
        public TResult RunSingle<TResult>(Func<TResult> entryMethod)
        {
            return RunSingle(entryMethod, false);
        }



        /// <summary>
        /// Runs the application as single-instance application. The specified entry point method is
        /// only invoked when another instance of the application is not already running.
        /// </summary>
        /// <typeparam name="TResult">
        ///     The type of the return value of the specified entry point method.
        /// </typeparam>
        /// <param name="entryMethod">
        ///     The entry point method.
        /// </param>
        /// <param name="throwExceptions">
        ///     When this parameter is set to true, exceptions that occur in the actual application
        ///     (the specified entry point method) are forwarded to the caller,
        ///     otherwise the <see cref="ApplicationError"/> and <see cref="AlreadyRunning"/> events
        ///     will be raised in the respective cases.
        /// </param>
        /// <exception cref="ApplicationAlreadyRunningException">
        ///     Another instance of this application is already running.
        /// </exception>
        public TResult RunSingle<TResult>(Func<TResult> entryMethod, bool throwExceptions)
        {
            if (!throwExceptions)
                return _RunSingleInternalHandlerWrapper(entryMethod);

            return _RunSingleInternal(entryMethod, true);
        }



        private TResult _RunSingleInternalHandlerWrapper<TResult>(Func<TResult> entryMethod)
        {
            try
            {
                return _RunSingleInternal(entryMethod, false);
            }
            catch (Exception e)
            {
                _OnApplicationError(new ExceptionEventArgs(e));
            }

            return default(TResult);
        }


        private TResult _RunSingleInternal<TResult>(Func<TResult> entryMethod, bool throwExceptions)
        {
            // build mutex name (effectively == appGuid string)
            var mutexName = "Global\\" + ApplicationGuid.ToString();



            // app instance detection: assume the mutex is not owned yet
            var mutexAcquired = false;
            Mutex appInstanceMutex = null;

            // run application using mutex
            try
            {
                appInstanceMutex = new Mutex(false, mutexName);

                try
                {
                    mutexAcquired = appInstanceMutex.WaitOne(MutexWaitTimeout, false);
                }
                catch (AbandonedMutexException)
                {
                    // the previous owner ended without releasing the mutex, it is owned now
                    mutexAcquired = true;
                }



                // check for existing other instance
                if (!mutexAcquired)
                {
                    if (throwExceptions)
                        throw new ApplicationAlreadyRunningException(
                            string.Format(
                                "An instance of the application (id: '{0}') is already running.",
                                ApplicationGuid));

                    _OnAlreadyRunning(EventArgs.Empty);
                    return default(TResult);
                }

                // no other instance exists, run now
                return entryMethod();
            }
            finally
            {
                if (mutexAcquired)
                    appInstanceMutex.ReleaseMutex();
                if (appInstanceMutex != null)
                    appInstanceMutex.Close();
            }
        }
    }
}
