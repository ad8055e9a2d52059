using System;
using System.Text;
using GalsaNia.BW.Game.Core.WebServices;
using System.Diagnostics;

namespace GalsaNia.BW.Game.Core.Utils
{
    public class LogEventArgs : EventArgs
    {
        public String message;
        public LogLevel level;

        public LogEventArgs(String message, LogLevel level)
        {
            this.message = message;
            this.level = level;
        }
    }

    public static class Logger
    {
		private static LogEventHandler LoggingMessageInvoker = (a, b) => {};
		public static event LogEventHandler LoggingMessage
		{
			add
			{
				LoggingMessageInvoker += value;
			}
			remove
			{
				LoggingMessageInvoker -= value;
			}
		}


		public static void Log(string message, LogLevel level = LogLevel.Log)
		{
#if !DEBUG
            if(GameApplication.Instance != null)
                if(GameApplication.Instance.Mode == GameApplication.ApplicationMode.Release &&
                    (level == LogLevel.Debug || level == LogLevel.Log))
                    return;
#endif
			Debug.WriteLine("[" + level + "] " + message);
	
			if (LoggingMessageInvoker != null)
				LoggingMessageInvoker(null, new LogEventArgs(message, level));
		}

        public static void Log(string message, PersonalTag tag, LogLevel level = LogLevel.Log)
        {
            Log(tag.GetTagString() + message, level);
        }
		
        internal static void Log(JsonRpcError error)
        {
			var message = new System.Text.StringBuilder();
			message.AppendLine(error.message);
			if (error.data != null)
				foreach (var key in error.data.Keys)
					message.AppendLine(error.data[key].ToString());

            Log(message.ToString(), LogLevel.Error);
        }
    }

    public class PersonalTag
    {
        private readonly string _tag;

        private PersonalTag(string devName, string colorCode)
        {
            _tag = string.Format("[{0}:{1}]", devName, colorCode);
        }

        public static PersonalTag FZalroro
        { 
            get { return _ffeith; } 
        }

        private static readonly PersonalTag _ffeith = new PersonalTag("Robin", "g");

        public string GetTagString()
        {
            return _tag;
        }
        
    }
}
