using System;

namespace Ixvizo
{
    /// <summary>
    /// Implements a default <see cref="ErrorReport"/> generator which uses the defined service URI. See
    /// the <see cref="DefaultErrorReportGenerator.ServiceUri"/> for more information.
    /// </summary>
    public static class DefaultErrorReportGenerator
    {
        /// <summary>
        /// Gets or sets the ASP.NET service URL.
        /// </summary>
        public static string ServiceUri
        {
            get;
            set;
        }



        /// <summary>
        /// Gets the <see cref="ErrorReport"/> generator which works with the ASP.NET service provided
        /// to be available on the specified URL.
        /// </summary>
        public static Func<Exception, ErrorReport> Generator
        {
            get
            {
                return
                new Func<Exception, ErrorReport>(
                    ex =>
                    {
                        // ServiceUri is read each time a report is generated, not when the
                        // delegate is obtained, so it may be set after Set() as long as it is set
                        // before the first report.
                        if (ServiceUri == null)
                            throw new System.InvalidOperationException("No service URL was set to the default report generator. Please set the DefaultErrorReportGenerator.ServiceUri value.");

                        return new ErrorReport(ServiceUri, ex);
                    }
                );
            }
        }



        /// <summary>
        /// Sets the generator to the default report generator.
        /// </summary>
        public static void Set()
        {
            // Replaces any generator already assigned to Critical.
            Critical.ReportGenerator = Generator;
        }
    }
}
