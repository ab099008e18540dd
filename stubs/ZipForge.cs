// Stand-in for ComponentAce ZipForge.NET, a commercial zip library that no registry serves: a small
// working replacement over System.IO.Compression with only the members EnviraCL calls.
// Item names use '/' and no leading separator; an item added under a name the archive holds replaces it.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using ComponentAce.Compression.Archiver;

namespace ComponentAce.Compression.Archiver
{
	public enum StorePathMode
	{
		FullPath // the only mode EnviraCL sets: an added file is stored under its full path without the root
	}

	public class ArchiveItem
	{
		public string FileName;
	}
}

namespace ComponentAce.Compression.ZipForge
{
	public class ZipOptions
	{
		public StorePathMode StorePath = StorePathMode.FullPath;
	}

	public class ZipForge
	{
		public string FileName;
		public string BaseDir = "";
		public ZipOptions Options = new ZipOptions();
		private ZipArchive archive;
		private List<string> found;

		public void OpenArchive()
		{
			OpenArchive(FileMode.Open, FileAccess.Read);
		}

		public void OpenArchive(FileMode mode, FileAccess access)
		{
			FileStream stream = new FileStream(FileName, mode, access);
			archive = new ZipArchive(stream, access == FileAccess.Read ? ZipArchiveMode.Read : ZipArchiveMode.Update);
		}

		public void AddFiles(string name)
		{
			string path = Path.GetFullPath(Path.Combine(BaseDir, name));
			using (Stream source = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			using (Stream target = NewItem(path.Substring(Path.GetPathRoot(path).Length)))
			{
				source.CopyTo(target);
			}
		}

		public void AddFromString(string name, string text)
		{
			byte[] data = Encoding.UTF8.GetBytes(text);
			using (Stream target = NewItem(name))
			{
				target.Write(data, 0, data.Length);
			}
		}

		private Stream NewItem(string name)
		{
			name = name.Replace('\\', '/').TrimStart('/');
			ZipArchiveEntry old = archive.GetEntry(name);
			if (old != null)
			{
				old.Delete();
			}
			return archive.CreateEntry(name).Open();
		}

		public bool FindFirst(string mask, ref ArchiveItem item)
		{
			string pattern = mask == "*.*" ? ".*" : Regex.Escape(mask).Replace(@"\*", ".*").Replace(@"\?", ".");
			Regex match = new Regex("^" + pattern + "$", RegexOptions.IgnoreCase);
			found = new List<string>();
			foreach (ZipArchiveEntry entry in archive.Entries)
			{
				if (match.IsMatch(entry.FullName))
				{
					found.Add(entry.FullName);
				}
			}
			return FindNext(ref item);
		}

		public bool FindNext(ref ArchiveItem item)
		{
			if (found.Count == 0)
			{
				return false;
			}
			item.FileName = found[0];
			found.RemoveAt(0);
			return true;
		}

		public void CloseArchive()
		{
			archive.Dispose();
		}
	}
}
