using System;

namespace Ixvizo
{
    /// <summary>
    /// Provides method to indicate the entry point of a critical section which defines the region of
    /// code where reflected exceptions are processed by the <see cref="Critical"/> class.
    /// Critical sections are areas where exceptions are forwarded to data communication services
    /// that analyze the exception and report any encountered behavior.
    /// </summary>
    public static class Critical
    {
        /// <summary>
        /// Gets or sets the error report generator used to send error reports in case assertions
        /// failed or critical methods threw exceptions.
        /// </summary>
        public static Func<Exception, ErrorReport> ReportGenerator
        {
            // Must be assigned before any Assert or Invoke call; while it is null, those methods
            // throw instead of reporting.
            get;
            set;
        }


        private static void _CheckGenerator()
        {
            if (ReportGenerator == null)
                throw new InvalidOperationException("No report generator has been specified! Please specify one first using the ReportGenerator property.");
        }



        /// <summary>
        /// Defines an assertion statement. If the specified assertion is false, an
        /// <see cref="AssertionFailureException"/> is created and an <see cref="ErrorReport"/>
        /// is formed and sent by the ReportGenerator.
        /// </summary>
        /// <param name="assertion">
        ///     The assertion that shall be validated.
        /// </param>
        /// <remarks>
        /// The method does not throw an exception, on the contrary, it handles the exception without
        /// forwarding it to the caller.
        /// </remarks>
        public static void Assert(bool assertion)
        {
            Assert(assertion, "Assertion failed!");
        }



        /// <summary>
        /// Defines an assertion statement. If the specified assertion is false an
        /// <see cref="AssertionFailureException"/> is created and an <see cref="ErrorReport"/> is formed
        /// and sent.
        /// </summary>
        /// <param name="assertion">
        ///     The assertion that shall be validated.
        /// </param>
        /// <param name="message">
        /// A composite format string that forms the exception message.
        /// </param>
        /// <param name="args">
        /// An object array that contains zero or more objects to format.
        /// </param>
        /// <remarks>
        /// The method does not throw an exception, on the contrary, it handles the exception without
        /// forwarding it to the caller.
        /// </remarks>
        public static void Assert(bool assertion, string message, params object[] args)
        {
            // Checked before the assertion is evaluated, so a missing generator throws even when
            // the assertion holds.
            _CheckGenerator();

            if (!assertion)
            {
                // The message is formatted only on failure; a null message or placeholders beyond
                // the given args throw from string.Format to the caller.
                ReportGenerator(
                    new AssertionFailureException(
                        string.Format(message, args)
                    )
                ).SendReport();
            }
        }



        /// <summary>
        /// Invokes the specified delegate.
        /// </summary>
        /// <param name="action">
        ///     The delegate to invoke.
        /// </param>
        /// <remarks>
        /// The method does not throw an exception, on the contrary, it handles the exception without
        /// forwarding it to the caller.
        /// </remarks>
        public static void Invoke(Action action)
        {
            // The cast selects the Delegate overload with an empty argument array instead of this
            // method.
            Invoke(action as Delegate);
        }



        /// <summary>
        /// Invokes the specified delegate.
        /// </summary>
        /// <param name="action">
        ///     The delegate to invoke.
        /// </param>
        /// <remarks>
        /// The method does not throw an exception, on the contrary, it handles the exception without
        /// forwarding it to the caller.
        /// </remarks>
        public static TResult Invoke<TResult>(Func<TResult> action)
        {
            var result = Invoke(action as Delegate);
            // Null comes back both when the delegate threw and when it returned null; mapping it
            // to default avoids unboxing null, so a failed Func<int> yields 0.
            return result == null ? default(TResult) : (TResult)result;
        }



        /// <summary>
        /// Invokes the specified delegate.
        /// </summary>
        /// <param name="del">
        ///     The delegate to invoke.
        /// </param>
        /// <param name="args">
        ///     An array of objects that are the arguments to pass to the method. -or- null, if the
        ///     method accepts no arguments.
        /// </param>
        /// <returns>
        ///     The return value of the method that this delegate represents, or null if the method does
        ///     not have a return value.
        /// </returns>
        /// <remarks>
        /// The method does not throw an exception, on the contrary, it handles the exception without
        /// forwarding it to the caller.
        /// </remarks>
        public static object Invoke(Delegate del, params object[] args)
        {
            // Kept outside the try block so its exception reaches the caller.
            _CheckGenerator();
            object result = null;

            try
            {
                // DynamicInvoke wraps the target's exception in a TargetInvocationException, so
                // that wrapper becomes the inner exception of the report. A null delegate or
                // mismatched args is caught and reported as well.
                result = del.DynamicInvoke(args);
            }
            catch (Exception e)
            {
                // An exception from the generator or from SendReport escapes this catch block to
                // the caller.
                ReportGenerator(
                    new AssertionFailureException(e)
                ).SendReport();
            }


            return result;
        }
    }
}
