/*
 * Turns a log message into text by filling the placeholders {level}, {message}, {date} and {time}
 * in the caller's template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace Ixvizo.Logging.Formatters
{
	public class FromStringFormatter : LogFormatter
	{
		public string				Format
		{
			get;
			set;
		}
		
		public FromStringFormatter ( string format )
		{
			Format = format;
		}

		public override string FormatMessage( LogMessage message )
		{
			
			var keywords = new Dictionary< string, string > ( )
			{
				{ "level",		message.Level.ToString ( ) },
				{ "message",	message.MessageBody },
				{ "date", DateTime.Now.Date.ToString ( "yyyy-MM-dd" ) },
				{ "time", DateTime.Now.TimeOfDay.ToString ( ) }
			};
			
			// Each placeholder is replaced in turn, starting from Format. Names missing from the
			// table stay as written, and a null Format throws here.
			return keywords.Aggregate ( Format, ( current, replace ) => current.Replace ( "{" + replace.Key + "}", replace.Value ) );
		}
	}
}
