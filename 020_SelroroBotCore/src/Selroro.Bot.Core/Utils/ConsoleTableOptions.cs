/*
 * Settings for a console table: the column names and whether count is enabled.
 */
namespace Selroro.Bot.Core.Utils
{
    using System.Collections.Generic;

    public class ConsoleTableOptions
    {
        /// <summary>
        /// Starts as an empty list, so Columns is null only if a caller assigns null.
        /// </summary>
        IEnumerable<string> _columns = new List<string>();
        /// <summary>
        /// Count is enabled by default.
        /// </summary>
        bool _enableCount = true;

        public ConsoleTableOptions()
        {
        }

        public IEnumerable<string> Columns
        {
            get
            {
                return _columns;
            }
            set
            {
                _columns = value;
            }
        }

        public bool EnableCount
        {
            get
            {
                return _enableCount;
            }
            set
            {
                _enableCount = value;
            }
        }
    }
}
