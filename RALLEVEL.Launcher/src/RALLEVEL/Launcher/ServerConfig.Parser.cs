using System;
using System.Linq;

namespace RALLEVEL.Launcher {
	public partial class ServerConfig {
		/// <summary>
		/// Reads contentLines into the options, the inverse of Save: comment and blank lines are
		/// skipped, a bare g_nextlevel is kept with a null value, and the key ends at the first of
		/// the split characters, or at a special key's own separator.
		/// </summary>
		private void _Parse() {
			for(int i = 0; i < contentLines.Length; i++) {
				var line = contentLines[i].Trim();
				if(line.Length == 0 || line.StartsWith(_CommentLinePrefix)) {
					continue;
				}
				if(line == "g_nextlevel") {
					this["g_nextlevel"] = null;
					continue;
				}

				var key = _SpecialSeperators.Where(s => line.StartsWith(s.Key + s.Value)).Select(s => s.Key).FirstOrDefault();
				if(key == null) {
					int splitIndex = line.IndexOfAny(_SplitChars);
					if(splitIndex < 1) {
						throw new FormatException("Line " + (i + 1) + " of the server configuration on path '" + FilePath + "' has no value: '" + line + "'.");
					}
					key = line.Substring(0, splitIndex);
				}

				var value = line.Substring(key.Length + 1).Trim();
				try {
					this[key] = _DeserializeValue(key, value);
				}
				catch(FormatException ex) {
					throw new FormatException("The value '" + value + "' of option '" + key + "' on line " + (i + 1) + " of the server configuration on path '" + FilePath + "' cannot be read.", ex);
				}
			}
		}
	}
}
