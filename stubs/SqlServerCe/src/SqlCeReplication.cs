// Stand-in for SQL Server CE's merge replication (System.Data.SqlServerCe). The publisher is a
// remote SQL Server that is not here: adding and dropping a subscription act on the local
// database file only, and synchronizing fails as an unreachable publisher does.
using System;
using System.IO;

namespace System.Data.SqlServerCe
{
	public enum AddOption
	{
		ExistingDatabase,
		CreateDatabase
	}

	public enum DropOption
	{
		DropDatabase
	}

	public class SqlCeReplication : IDisposable
	{
		public string InternetUrl { get; set; }
		public string InternetLogin { get; set; }
		public string InternetPassword { get; set; }
		public string Publisher { get; set; }
		public string PublisherDatabase { get; set; }
		public string PublisherLogin { get; set; }
		public string PublisherPassword { get; set; }
		public string Publication { get; set; }
		public string Subscriber { get; set; }
		public string SubscriberConnectionString { get; set; }

		public void AddSubscription(AddOption addOption)
		{
			if (addOption == AddOption.CreateDatabase)
				new SqlCeEngine(SubscriberConnectionString).CreateDatabase();
		}

		public void DropSubscription(DropOption dropOption)
		{
			File.Delete(SqlCeConnection.HostPath(SubscriberConnectionString));
		}

		public void Synchronize()
		{
			throw Unreachable();
		}

		public void ReinitializeSubscription(bool uploadBeforeReinitialize)
		{
			throw Unreachable();
		}

		private SqlCeException Unreachable()
		{
			return new SqlCeException("The publisher " + Publisher + " cannot be reached at " + InternetUrl + ".", null);
		}

		public void Dispose()
		{
		}
	}
}
