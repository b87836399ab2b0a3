/*
 * Splits a command string at each '-' into segments that keep their leading dash.
 */
using System;
using System.Collections.Generic;

namespace Game.UtilityExtension
{
    public class CUICommandParser
    {
        /// Constructor
        public CUICommandParser()
        { }

        public static String[] Parse(String commandLine)
        {
            System.Collections.Generic.List<String> _result = new System.Collections.Generic.List<string>();
           
            // Null or empty input returns null, not an empty array.
            if (String.IsNullOrEmpty(commandLine)) { return null; }

            System.IO.StringReader _s = new System.IO.StringReader(commandLine);

            int _state = 0;
            int _currentPos = 0;

            while (_s.Peek() != -1)
            {
                char _c = (char)_s.Read();

                // Each dash closes the segment before it and opens a new one: "a-b-c" gives "a",
                // "-b", "-c", and a leading dash as in "-x" yields an empty first segment.
                if (_c == '-')
                {
                    String _insert = commandLine.Substring(_state, _currentPos - _state);
                    _result.Add(_insert);

                    _state = _currentPos;
                }
                _currentPos++;
            }

            String _last = commandLine.Substring(_state, _currentPos - _state);
            _result.Add(_last);

            _s.Close();

            return (_result.ToArray());
        }

    } // end of CUICommandParser
} // end of Game.UtilityExtension
