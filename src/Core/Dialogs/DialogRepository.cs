using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Dialogs
{
    /// <summary>
    /// The map's dialogs by name.
    /// </summary>
    public class DialogRepository
    {
        private readonly Dictionary<string, Dialog> _dialogs = new Dictionary<string, Dialog>();

        public IEnumerable<Dialog> Dialogs
        {
            get { return _dialogs.Values; }
        }

        /// <summary>
        /// Null for a name the map does not have.
        /// </summary>
        public Dialog GetDialog(string dialogName)
        {
            Dialog dialog;
            return _dialogs.TryGetValue(dialogName, out dialog) ? dialog : null;
        }

        internal void Add(Dialog dialog)
        {
            _dialogs[dialog.Name] = dialog;
        }

        internal void Clear()
        {
            _dialogs.Clear();
        }
    }
}
