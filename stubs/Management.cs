// Stand-in for WMI (System.Management), the Windows management service; Mono's throws
// NotImplementedException. "SELECT * FROM <Class>" is answered with the instances described in
// <Class>.txt in the folder that WMI_REPOSITORY names: blocks of Name=Value lines, a blank line between
// instances. No folder or no file gives no instances; a property that an instance lacks throws.
using System;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
	public class ManagementObjectSearcher
	{
		private readonly string query;

		public ManagementObjectSearcher(string queryString)
		{
			query = queryString;
		}

		public List<ManagementObject> Get()
		{
			List<ManagementObject> instances = new List<ManagementObject>();
			string repository = Environment.GetEnvironmentVariable("WMI_REPOSITORY");
			string file = String.IsNullOrEmpty(repository) ? "" : Path.Combine(repository, query.Substring(query.LastIndexOf(' ') + 1) + ".txt");
			if (!File.Exists(file))
			{
				return instances;
			}
			ManagementObject instance = null;
			foreach (string line in File.ReadAllLines(file))
			{
				int equals = line.IndexOf('=');
				if (equals <= 0)
				{
					instance = null;
					continue;
				}
				if (instance == null)
				{
					instance = new ManagementObject();
					instances.Add(instance);
				}
				instance.properties[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
			}
			return instances;
		}
	}

	public class ManagementObject
	{
		internal readonly Dictionary<string, string> properties = new Dictionary<string, string>();

		public object this[string propertyName]
		{
			get { return properties[propertyName]; }
		}
	}
}
