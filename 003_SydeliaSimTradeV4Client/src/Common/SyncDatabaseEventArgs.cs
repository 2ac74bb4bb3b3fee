/*
 * Carries the data for a database-sync event. SyncState stays settable so a handler can change it,
 * while the transaction id, table name and the ArrayList of C0216s are set once in the constructor
 * and are read-only afterwards.
 */
using System;
using System.Collections;

namespace Sydelia.SimTradeV4.Client.Common
{
	/// <summary>
	/// SyncDatabaseEventArgs 的摘要说明。
	/// </summary>
	public class SyncDatabaseEventArgs:EventArgs
	{
		private SyncState syncState;
		private int transId;
		private string tableName;
		private ArrayList c0216s;

		public SyncDatabaseEventArgs(SyncState state,int id ,string tbName,ArrayList tC0216s)
		{
			SyncState = state;
			transId = id;
			tableName = tbName;
			c0216s = tC0216s;
		}

		public SyncState SyncState
		{
			get
			{
				return syncState;
			}
			set
			{
				syncState = value;
			}
		}

		public int TransId
		{
			get
			{
				return transId;
			}
		}

		public string TableName
		{
			get
			{
				return tableName;
			}
		}

		public ArrayList C0216s
		{
			get
			{
				return c0216s;
			}
		}
	}
}
