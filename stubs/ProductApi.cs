// Stand-in for the Nokia Product API (ta_main.dll, a COM library) and the phone on its USB bus: a device,
// not rebuilt. LoadFromPath needs the Product API file at that path. The phone is described by the file
// that the environment variable PRODUCT_API_PHONE names, as Name=Value lines keyed by ProductType, the
// EnumInfo* member names and SimStatus. Open fails when no phone is described; a missing value throws.
using System;
using System.Collections.Generic;
using System.IO;
using Nokia.ProductApi.Communication;
using Nokia.ProductApi.HardwareTest;
using Nokia.ProductApi.Product;
using Nokia.ProductApi.ProductInformation;

namespace Nokia.ProductApi.ProductApiLoader
{
	public interface IProductApiLoader
	{
		object LoadFromPath(string path);
	}

	public class ProductApiLoaderClass : IProductApiLoader
	{
		public object LoadFromPath(string path)
		{
			if (!File.Exists(path))
			{
				throw new FileNotFoundException("Product API not found", path);
			}
			return new PhoneProduct();
		}
	}
}

namespace Nokia.ProductApi.Product
{
	public interface IProduct4
	{
		CommunicationService Communication { get; }
		ProductInformationService ProductInformation { get; }
		HardwareTestService HardwareTest { get; }
	}

	class PhoneProduct : IProduct4
	{
		internal PhoneProduct()
		{
			Connection connection = new Connection();
			Communication = new CommunicationService { Connection = connection };
			ProductInformation = new ProductInformationService(connection);
			HardwareTest = new HardwareTestService { SimStatus = new SimStatus(connection) };
		}

		public CommunicationService Communication { get; private set; }
		public ProductInformationService ProductInformation { get; private set; }
		public HardwareTestService HardwareTest { get; private set; }
	}
}

namespace Nokia.ProductApi.Communication
{
	public class CommunicationService
	{
		public Connection Connection { get; internal set; }
	}

	public class Connection
	{
		private Dictionary<string, string> phone;

		public bool IsOpen { get { return phone != null; } }

		public void Open(string bus)
		{
			string description = Environment.GetEnvironmentVariable("PRODUCT_API_PHONE");
			if (String.IsNullOrEmpty(description) || !File.Exists(description))
			{
				throw new IOException("No phone found on " + bus);
			}
			phone = new Dictionary<string, string>();
			foreach (string line in File.ReadAllLines(description))
			{
				int equals = line.IndexOf('=');
				if (equals > 0)
				{
					phone[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
				}
			}
		}

		public void Close()
		{
			phone = null;
		}

		internal string Read(string name)
		{
			string value;
			if (phone == null || !phone.TryGetValue(name, out value))
			{
				throw new IOException("Reading " + name + " from the phone failed");
			}
			return value;
		}
	}
}

namespace Nokia.ProductApi.ProductInformation
{
	public enum EnumInfoProduction { extTypeCode }
	public enum EnumInfoVersion { mcuHW, mcuSW }
	public enum EnumInfoVersion2 { cmtSW, apeCoreSW }

	public class ProductInformationService
	{
		internal ProductInformationService(Connection connection)
		{
			Rpc0 = new Rpc0(connection);
			ProductInfo = new ProductInfo(connection);
		}

		public Rpc0 Rpc0 { get; private set; }
		public ProductInfo ProductInfo { get; private set; }
	}

	public class Rpc0
	{
		private readonly Connection connection;
		internal Rpc0(Connection connection) { this.connection = connection; }

		public string ProductType { get; private set; }

		public void Refresh()
		{
			ProductType = connection.Read("ProductType");
		}
	}

	public class ProductInfo
	{
		private readonly Connection connection;
		internal ProductInfo(Connection connection) { this.connection = connection; }

		public string ReadProductionInfo(EnumInfoProduction info) { return connection.Read(info.ToString()); }
		public string ReadVersion(EnumInfoVersion info) { return connection.Read(info.ToString()); }
		public string ReadVersion2(EnumInfoVersion2 info) { return connection.Read(info.ToString()); }
	}
}

namespace Nokia.ProductApi.HardwareTest
{
	public class HardwareTestService
	{
		public SimStatus SimStatus { get; internal set; }
	}

	public class SimStatus
	{
		private readonly Connection connection;
		internal SimStatus(Connection connection) { this.connection = connection; }

		public string GetSimStatus() { return connection.Read("SimStatus"); }
	}
}
