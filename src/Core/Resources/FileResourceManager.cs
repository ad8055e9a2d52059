/*
 * Loads resources from the local file system, and hands names that begin with "http" to an
 * optional second resource manager when one was supplied. LoadAsync either delegates to that
 * manager or calls the callback at once with the bytes from GetFileBytes. Both read methods turn
 * backslashes into forward slashes before opening the file, and both log and return null on any
 * exception. WriteFileContents does not catch, so its exceptions reach the caller.
 */
using UnityEngine;
using System.IO;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.Core.Resources
{
	public class FileResourceManager : ResourceManager
	{
		private ResourceManager internetResourceManager;

		public FileResourceManager(ResourceManager internetResourceManager = null)
		{
			if (internetResourceManager == this)
			{
				Logger.Log("Cannot set internetResourceManager of FileResourceManager to this");
				internetResourceManager = null;
			}

			this.internetResourceManager = internetResourceManager;
		}

		public override void LoadAsync(MonoBehaviour behaviour, string filename, OnResourceLoaded onResourceLoaded)
		{
			// With no second manager, an http name is treated as a local path and read from disk.
			if (filename.StartsWith("http") && internetResourceManager != null)
			{
				internetResourceManager.LoadAsync(behaviour, filename, onResourceLoaded);
			}
			else
			{
				// The callback runs before LoadAsync returns, and it receives null when the read
				// failed.
				onResourceLoaded (GetFileBytes (filename));
			}
		}

		public override byte[] GetFileBytes(string filename)
		{
			byte[] filebytes;
            
			string realPath = filename.Replace("\\", "/");

			try
			{
				filebytes = File.ReadAllBytes( realPath );
			}
			catch ( System.Exception ex )
			{
				Debug.Log( "File Resource Manager Exception: " + ex.Message );
				return null;
			}
            
			return filebytes;
		}

		/// <summary>
		/// Reads the whole file as text with the StreamReader's default encoding detection, and
		/// returns null after logging if opening or reading throws.
		/// </summary>
		public override string GetFileContents(string filename)
		{
			string realPath = filename.Replace("\\", "/");
			try
			{
				using (FileStream stream = new FileStream( realPath, FileMode.Open ,FileAccess.Read))
				{
					StreamReader sr = new StreamReader(stream);
					string fileContents = sr.ReadToEnd();
					stream.Close();

					return fileContents;
				}
			}
			catch ( System.Exception ex )
			{
				Debug.Log( "File Resource Manager Exception: " + ex.Message );
			}
            
			return null;
		}

		public override void WriteFileContents (string filename, string data)
		{
			// FileMode.Create truncates an existing file or creates a new one, and the path is
			// used as given, without the slash conversion the read methods apply.
			using (Stream stream = new FileStream(filename, FileMode.Create))
			{
				StreamWriter sw = new StreamWriter(stream);
				sw.Write (data);
				sw.Flush ();
				stream.Close();
			}
		}
	}
}
