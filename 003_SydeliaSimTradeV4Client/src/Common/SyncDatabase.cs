/*
 * Keeps a local OleDb database in step with a server, one table at a time, and reports each
 * table's outcome through the Synchronising, SyncResult and SyncTimeOut events. Callers take ids
 * from GetUniqueIds and pass them to Sync or SyncAll, which queue SyncTask entries and signal
 * runEvent. The worker thread started by the single instance's constructor opens or reuses a
 * session for the task at the head of the queue, then waits on syncEvent. The session callbacks
 * send the request for that head task, merge the compressed DataSet reply into the local table,
 * and call StopNet, which sets syncEvent. Run then dequeues the task, keeps it for another round,
 * or drops it after repeated failures. The queue, guarded by its SyncRoot, along with
 * hasPendingOperation, _isContinueSyncing and tempSession, is shared by the worker and the session
 * callbacks.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Web;

using Sydelia.March;
using Sydelia.March.Message.Binary;
using Sydelia.Logger;

namespace Sydelia.SimTradeV4.Client.Common
{
	/// <summary>
	/// 同步任务。
	/// </summary>
	public class SyncTask
	{
		/// <summary>
		/// A task holds a table name and the id that callers use to match result events to their
		/// request.
		/// </summary>
		public SyncTask(string tbName, int id)
		{
			tableName = tbName;
			uniqueId = id;
		}

		private string tableName;
		private int uniqueId;
		/// <summary>
		/// Run increments this after each round that ends without success. On the fourth failed
		/// round the count reaches 4, which exceeds 3, so the task is dropped.
		/// </summary>
		private int retrySyncTimes = 0;
		private bool syncSuccess = false;
		/// <summary>
		/// Set when the request for this task is sent. From then on GetUniqueIds stops handing out
		/// this task's id, so a later request for the same table gets a new task queued after it.
		/// </summary>
		private bool synchronising = false;

		public string TableName
		{
			get { return tableName; }
			set { tableName = value; }
		}

		public int UniqueId
		{
			get { return uniqueId; }
		}

		public int RetrySyncTimes
		{
			get { return retrySyncTimes; }
			set { retrySyncTimes = value; }
		}

		public bool SyncSuccess
		{
			get { return syncSuccess; }
			set { syncSuccess = value; }
		}

		public bool Synchronising
		{
			get { return synchronising; }
			set { synchronising = value; }
		}
	}

	/// <summary>
	/// 用来从服务器端同步数据。
	/// </summary>
	public class SyncDatabase : ISessionUser
	{
        #region 同步动作

        public event SynchronisingEventHandler Synchronising;

		public event SyncResultEventHandler SyncResult;

		public event SyncTimeOutEventHandler SyncTimeOut;

        private void OnSynchronising(SyncDatabaseEventArgs args)
        {
            if (Synchronising != null)
                Synchronising(this, args);
        }

        private void OnSyncResult(SyncDatabaseEventArgs args)
        {
            if (SyncResult != null)
            {
                SyncResult(this, args);
            }
        }

        private void OnSyncTimeOut(SyncDatabaseEventArgs args)
        {
            if (SyncTimeOut != null)
                SyncTimeOut(this, args);
        }

        #endregion 同步动作

        private const int Z_OK = 0;

		/// <summary>
		/// Set when a sync request is sent and cleared by StopNet and SyncTimedOut. A
		/// SyncDatabaseReply that arrives while this is false is ignored.
		/// </summary>
		private bool hasPendingOperation;

		/// <summary>
		/// 获取当前同步的状态。
		/// </summary>
		/// <value><b>true</b> 如果正在同步；否则<b>false</b>。</value>
		public bool 是否正在同步
		{
			get { return hasPendingOperation; }
		}

        #region 同步设置的属性

        /// <summary>
		/// 同步表名称的列表。
		/// </summary>
        private string[] tableNamesList = new string[] { 
          "A04", "A08", "A09", "A10", "A11",
          "M00", "M01", "M02",
          "C02",
          "B04", "R01", "B11","B02"
        };

		/// <summary>
		/// 同步表成功后的最新的字段名称。
		/// </summary>
        private string[] syncFieldName = new string[] { 
          "A0440", "A0806R", "A0902R", "A1016", "A1110R",
          "M0017", "M0112", "M0203",
          "C0220",
          "B0425", "R0110", "B1109","B0219"
        };

		/// <summary>
		/// 延迟时间。
		/// </summary>
		private int 延迟时间 = 10;
		
		/// <summary>
		/// 最小延迟时间，默认 10 秒。
		/// </summary>
		private int 最小延迟时间 = 10;

		/// <summary>
		/// 最大延迟时间，默认 30 秒。
		/// </summary>
		private int 最大延迟时间 = 30;

		/// <summary>
		/// 等待服务器回复一个表的最长时间，默认 60 秒。
		/// </summary>
		private int 同步超时时间 = 60;

        #endregion 同步设置的属性

        private SyncDatabase()
		{
        
			// Pairs the two arrays by index, so "A04" maps to "A0440", "M00" to "M0017" and so on.
			// The arrays must keep the same length and order, or Add throws or pairs the wrong
			// column.
			syncFieldNameHashtable = new Hashtable();
			for(int i=0; i<tableNamesList.Length; i++)
			{
				syncFieldNameHashtable.Add(tableNamesList[i], syncFieldName[i]);
			}
          
			this.uniqueId = 0;
			this.tempSession = null;

			// The synchronized wrapper guards single calls. Every scan or peek-then-act sequence
			// below also locks SyncRoot.
			tableNameQueue = Queue.Synchronized(new Queue());
			runEvent = new ManualResetEvent(false);
			syncEvent = new ManualResetEvent(false);
			stopEvent = new ManualResetEvent(false);

			// The only worker thread is created here. Once Stop has ended its loop, queued tasks
			// are no longer processed.
			Thread thread = new Thread(new ThreadStart(Run));
			thread.Priority = ThreadPriority.Normal;
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// 获取同步给出的数据表的序列标识。
		/// </summary>
		/// <param name="tableNames">要同步的数据表的名称。</param>
		/// <returns>返回同步过程的序列标识。</returns>
		public int[] GetUniqueIds(params string[] tableNames)
		{
			// Returns one id per name, in the same order. A queued task for the same table that
			// has not started sending is reused, so a later Sync with that id adds nothing new.
			// For example, if "A08" is queued with id 5 and not yet synchronising,
			// GetUniqueIds("A08", "C02") returns 5 and the next counter value.
			ArrayList list = new ArrayList(tableNames.Length);

			lock(tableNameQueue.SyncRoot)
			{
				for(int i=0; i<tableNames.Length; i++)
				{
					string tableName = tableNames[i];
					bool has = false;
					foreach (SyncTask syncTask in tableNameQueue)
					{
						if (syncTask.TableName.Equals(tableName) && ! syncTask.Synchronising)
						{
							has = true;
							list.Add(syncTask.UniqueId);
							break;
						}
					}
					if (! has)
					{
						// The counter starts at 0, so the first id issued is 1. Interlocked keeps
						// ids unique across threads.
						list.Add(Interlocked.Increment(ref uniqueId));
					}
				}
			}

			return (int[])list.ToArray(typeof(int));
		}

		/// <summary>
		/// 同步给出的表名称。
		/// </summary>
		/// <param name="tableNameList">要同步到的数据表的名称。</param>
		/// <param name="ids">操作的序列标识。</param>
		public void Sync(string[] tableNameList, int[] ids)
		{
			// ids must be at least as long as tableNameList. A task whose id is already queued is
			// skipped, and this is how ids reused from GetUniqueIds avoid duplicate work.
			lock (tableNameQueue.SyncRoot)
			{
				for (int i = 0; i < tableNameList.Length; i++)
				{
					SyncTask syncTask = new SyncTask(tableNameList[i], ids[i]);

					bool has = false;
					foreach (SyncTask task in tableNameQueue)
					{
						if (task.UniqueId.Equals(syncTask.UniqueId))
						{
							has = true;
							break;
						}
					}
					if (!has)
					{
						tableNameQueue.Enqueue(syncTask);
					}
				}
			}

			// runEvent stays set until Run finds the queue empty, so the worker keeps looping
			// through every queued task.
			runEvent.Set();
		}

		/// <summary>
		/// 同步所有的数据表。
		/// </summary>
		/// <param name="ids">操作的序列标识。</param>
		public void SyncAll(int[] ids)
		{
			// The ids are matched by index to the fixed table list, so ids needs one entry per
			// table.
			Sync(tableNamesList, ids);
		}

		/// <summary>
		/// 获取同步的表的个数。
		/// </summary>
		/// <returns>表的个数。</returns>
		public int GetTablesCount()
		{
			return tableNamesList.Length;
		}

		/// <summary>
		/// 获取同步的表名称列表。
		/// </summary>
		/// <returns>表名称列表。</returns>
		public string[] GetTables()
		{
			return tableNamesList;
		}

		/// <summary>
		/// 获取表的名称。
		/// </summary>
		/// <param name="index">表的索引值。</param>
		/// <returns>名称。</returns>
		public string GetTableName(int index)
		{
			return tableNamesList[index];
		}

		/// <summary>
		/// 停止同步所有的表的操作。
		/// </summary>
		public void Stop()
		{
			try
			{
				// Setting stopEvent makes WaitAny in Run return index 1, which ends the worker
				// loop. The queue and the other two events are then cleared.
				stopEvent.Set();
				lock (tableNameQueue.SyncRoot)
				{
					tableNameQueue.Clear();
				}
				syncEvent.Reset();
				runEvent.Reset();
			}
			catch(Exception ex)
			{
				SessionHelper.ProcessException(ex);
			}
		}


        #region 处理会话事件

        //处理会话事件
		public void Session_Started(object sender, SessionEventArgs e)
		{
			// This is the same call Run makes when it reuses an already open session.
			SessionHelper.ValidateAccount(e.Session, ref hasPendingOperation, Operations.SyncDatabaseRequest);
		}

		//处理发送过来的消息
		public void Session_MessageReceived(object sender, SessionEventArgs e)
		{
			try
			{
				CommonMessage msg = e.Message as CommonMessage;
				switch (msg.Id)
				{
					// 登录账户的回复消息。
					case Operations.LoginSubSessionReply:
						// The head of the queue is the task this reply belongs to. The queue is
						// only peeked here; Run or SyncTimedOut removes the task.
						SyncTask syncTask;
						lock (tableNameQueue.SyncRoot)
						{
							if (tableNameQueue.Count == 0)
							{
								StopNet(e.Session);
								break;
							}
							syncTask = tableNameQueue.Peek() as SyncTask;
							syncTask.Synchronising = true;
						}

						// The request carries the user name, the table, the newest local time from
						// the table's sync column (empty when the user has no rows), the column
						// name, the count from the time-based GetTableCount overload, and the
						// user's row count for the table.
						if (msg.Int0 == UserState.Ok)
						{
							hasPendingOperation = true;

							OnSynchronising(this.GetSyncArgs(SyncState.Synchronising,
                                      syncTask.UniqueId, syncTask.TableName, null));
							CommonMessage requestMessage = new CommonMessage(Operations.SyncDatabaseRequest);
							requestMessage.String0 = ApplicationManager.Instance.Account.Username;
							requestMessage.String1 = syncTask.TableName;
							requestMessage.String2 = this.GetLocalNewestSyncTime(syncTask.TableName);
							requestMessage.String3 = syncFieldNameHashtable[syncTask.TableName] as string;
							requestMessage.Int0 = this.GetTableCount(requestMessage.String1,
								requestMessage.String2, requestMessage.String3);
							requestMessage.Int1 = this.GetTableCount(syncTask.TableName);
							e.Session.Send(requestMessage);
						}
						else
						{
							LogManager.Instance.Write(LogLevel.Error, "LoginSubSessionReply");
							StopNet(e.Session);
							OnSyncResult(this.GetSyncArgs(SyncState.Fail, syncTask.UniqueId, syncTask.TableName, null));
						}
						break;

					case Operations.SyncDatabaseReply:
						// Replies that arrive after StopNet or a timeout are dropped, so a late
						// reply cannot be applied to whichever task is now at the head.
						if (hasPendingOperation == false)
						{
							return;
						}

						lock (tableNameQueue.SyncRoot) 
						{
							if (tableNameQueue.Count == 0)
							{
								StopNet(e.Session);
								break;
							}
							syncTask = tableNameQueue.Peek() as SyncTask;
						}

						string sql = null;
						// Int3 of -2 prepares a delete of all of the user's rows, which runs only
						// after the payload has been decompressed. Int3 of -1 ends the task as
						// successful without touching the database.
						if (msg.Int3 == -2) 
						{
							sql = string.Format("DELETE FROM {0} WHERE {0}01 = '{1}'",
								syncTask.TableName, EscapeSqlValue(ApplicationManager.Instance.Account.Username));
						}
						else if (msg.Int3 == -1)
						{
                      
							if (syncTask.TableName == "M00")
							{
								// Clearing the flag lets Run dequeue M00. While the flag is true,
								// Run keeps M00 at the head and asks for it again.
								this._isContinueSyncing = false;
							}

							syncTask.SyncSuccess = true;
							StopNet(e.Session);
							OnSyncResult(this.GetSyncArgs(SyncState.Success, syncTask.UniqueId, syncTask.TableName, null));
							return ;
						}

						if (msg.Int0 == UserState.Ok)
						{
							if (syncTask.TableName == "M00")
							{
								// A successful M00 reply keeps M00 queued, so the next round
								// requests it again. This repeats until a reply arrives with Int3
								// of -1.
								this._isContinueSyncing = true;
							}

							try
							{
								ArrayList list = new ArrayList();

								using(OleDbConnection conn = DBObject.GetConnection())
								{
									conn.Open();

									// Int1 is the uncompressed size of Bytes0 that the server
									// reports. The reply must contain at least one table, because
									// Tables[0] is read next.
									DataSet tempDataSet = this.GetUnSerialDataSet(msg.Bytes0, msg.Int1);

									// 是否有需要同步的记录。
									bool hasSyncData = tempDataSet.Tables[0].Rows.Count > 0;
									if (sql != null)
									{
										// 先执行清空资料数据库的操作代码。
										using (OleDbCommand clearCommand = new OleDbCommand(sql, conn))
										{
											clearCommand.ExecuteNonQuery();
										}

										// 如果没有可以同步的数据的话。
										if (!hasSyncData)
										{
											// After a full clear, an empty payload still counts as
											// success, since the local table now matches the
											// reply.
											syncTask.SyncSuccess = true;
										}
									}
                        
									if (hasSyncData)
									{
                            
										// When String0 holds a time, the user's rows whose column
										// named by String1 equals that time are deleted before the
										// merge. The time is passed as a Date parameter, not as
										// inline text.
										if (msg.String0 != string.Empty)
										{
											string sqlDelete = string.Format("DELETE FROM {0} WHERE {0}01 = '{1}' AND {2}={3}",
												syncTask.TableName, EscapeSqlValue(ApplicationManager.Instance.Account.Username), msg.String1, "@tm");
											using(OleDbCommand deleteCommand = new OleDbCommand(sqlDelete, conn))
											{
												OleDbParameter tmpParameter = new OleDbParameter("@tm", OleDbType.Date);
												tmpParameter.Value = DateTime.Parse(msg.String0);
												deleteCommand.Parameters.Add(tmpParameter);
												deleteCommand.ExecuteNonQuery();
											}
										}
								
										DataSet dataSet = new DataSet();

										string sqlSelect;
										if (syncTask.TableName == "A04")
										{
											// 资金账户表里选出自己的记录以及 A0402 大于 2 的记录。
											sqlSelect = string.Format("SELECT * FROM {0} WHERE {0}01 = '{1}' OR A0402 > 2", syncTask.TableName, 
												EscapeSqlValue(ApplicationManager.Instance.Account.Username));
										}
										else
										{
											// 其他的表只选出自己的一条记录。
											sqlSelect = string.Format("SELECT TOP 1 * FROM {0} WHERE {0}01 = '{1}'", syncTask.TableName, 
												EscapeSqlValue(ApplicationManager.Instance.Account.Username));
										}
										// Only the selected rows are loaded for the merge. For
										// B02, B04 and B11 the adapter replaces the select with
										// the whole table.
										OleDbDataAdapter dataAdapter = this.CreateDataAdapter(conn, sqlSelect, syncTask.TableName, ref dataSet);

										DataTable dataTable = dataSet.Tables[0];
										DataRowCollection selDataRows = dataTable.Rows;
										// The primary key comes from FillSchema in
										// CreateDataAdapter. DataRowCollection.Find throws when
										// the table has none.
										DataColumn[] columns = dataTable.PrimaryKey;

										DataRowCollection desDataRows = tempDataSet.Tables[0].Rows;

										// This is an upsert by primary key. Rows not found are
										// added and become inserts; found rows are overwritten in
										// place and become updates.
										foreach(DataRow desDataRow in desDataRows)
										{
											object[] objValues;
											DataRow selDataRow = FindDataRow(columns, selDataRows, desDataRow, out objValues);

											if (selDataRow == null)
											{
												selDataRows.Add(desDataRow.ItemArray);
											}
											else
											{
												selDataRow.BeginEdit();
												selDataRow.ItemArray = desDataRow.ItemArray;
												selDataRow.EndEdit();
											}
										}

										// Update returns the number of rows changed. If it returns
										// 0, SyncSuccess stays false, Fail is raised, and Run
										// retries the task on its next round.
										if (dataAdapter.Update(dataSet, syncTask.TableName) > 0)
										{
											DisposeDataAdapter(dataAdapter);
											syncTask.SyncSuccess = true;
											
											if (syncTask.TableName == "C02") 
											{
												foreach (DataRow row in tempDataSet.Tables[0].Rows) 
												{
													// For C02, the C0216 value of each received row is
													// passed to SyncResult handlers in the event
													// arguments.
													list.Add(row["C0216"].ToString());
												}
											}
										}
										else
										{
											LogManager.Instance.Write(LogLevel.Error, "SyncDatabaseReply-Update");
										}
									}
								}

								if (syncTask.SyncSuccess)
								{
									OnSyncResult(this.GetSyncArgs(SyncState.Success,
                                      syncTask.UniqueId, syncTask.TableName, list));
								}
								else
								{
									OnSyncResult(this.GetSyncArgs(SyncState.Fail, syncTask.UniqueId, syncTask.TableName, null));
								}

								StopNet(e.Session);
							}
							catch(Exception ex)
							{
								LogManager.Instance.Write(LogLevel.Error, ex);

								StopNet(e.Session);
								OnSyncResult(this.GetSyncArgs(SyncState.Fail, syncTask.UniqueId, syncTask.TableName, null));
							}
						}
						else
						{
							LogManager.Instance.Write(LogLevel.Error, "SyncDatabaseReply-Message.int0");
							OnSyncResult(this.GetSyncArgs(SyncState.Fail, syncTask.UniqueId, syncTask.TableName, null));
							StopNet(e.Session);
						}
						break;

					default:
						StopNet(e.Session);
						break;
				}
			}
			catch (Exception ex)
			{
				// Any failure while handling a message ends the round and reports Fail for the
				// head task. A second failure while raising that event is only logged.
				StopNet(e.Session);

				SyncTask syncTask;
				lock (tableNameQueue.SyncRoot)
				{
					if (tableNameQueue.Count == 0)
					{
						StopNet(e.Session);
					}
					syncTask = tableNameQueue.Peek() as SyncTask;
				}

				LogManager.Instance.Write(LogLevel.Error, ex);

				try
				{
					OnSyncResult(this.GetSyncArgs(SyncState.Fail, syncTask.UniqueId, syncTask.TableName, null));
				}
				catch (Exception ex2)
				{
					LogManager.Instance.Write(LogLevel.Error, new Exception("OnSyncResult 2 次出错了。", ex2));
				}
			}
		}

		//处理会话关闭的消息
		public void Session_Closed(object sender, SessionEventArgs e)
		{
			// This only acts while a request is outstanding. Clearing tempSession makes Run open a
			// new session for the next task.
			if (hasPendingOperation)
			{
				SessionHelper.UnLoadEvent(tempSession, this);
				tempSession = null;
				StopNet(e.Session);

				SyncTask syncTask = tableNameQueue.Peek() as SyncTask;
				OnSyncResult(this.GetSyncArgs(SyncState.Fail, syncTask.UniqueId, syncTask.TableName, null));
			}
		}

		//处理异常
		public void Session_ExceptionCaught(object sender, ExceptionEventArgs e)
		{
			// Detaches from the session and reports Fail for the head task. The next round in Run
			// starts a new session because tempSession is null.
			LogManager.Instance.Write(LogLevel.Error, e.Cause);

			SessionHelper.UnLoadEvent(tempSession, this);
			tempSession = null;
			StopNet(tempSession);

			SyncTask syncTask = tableNameQueue.Peek() as SyncTask;
			OnSyncResult(this.GetSyncArgs(SyncState.Fail, syncTask.UniqueId, syncTask.TableName, null));
		}

        #endregion 处理会话事件

        #region 处理会话通讯的方法

        /// <summary>
        /// 停止当前网络通讯。
        /// </summary>
        protected void StopNet(ISession session)
        {
            // Ends the current round. Setting syncEvent releases Run from its timed wait so it can
            // decide whether to dequeue the head task.
            hasPendingOperation = false;
            syncEvent.Set();
        }

        /// <summary>
        /// 服务器没有回复：放弃当前的表，关闭会话（下一个表用新的会话），并通知同步超时。
        /// </summary>
        private void SyncTimedOut()
        {
            // Unlike a failure, a timeout drops the head task at once, with no retry count.
            // Clearing _isContinueSyncing stops any M00 repeat, and closing the session makes the
            // next task start a fresh one.
            SyncTask syncTask = null;
            lock (tableNameQueue.SyncRoot)
            {
                if (tableNameQueue.Count > 0)
                    syncTask = tableNameQueue.Dequeue() as SyncTask;
            }
            hasPendingOperation = false;
            _isContinueSyncing = false;
            SessionHelper.UnLoadEvent(tempSession, this);
            SessionHelper.Stop(tempSession);
            tempSession = null;
            if (syncTask != null)
                OnSyncTimeOut(this.GetSyncArgs(SyncState.Timeout, syncTask.UniqueId, syncTask.TableName, null));
        }

        #endregion 处理会话通讯的方法

        // 重新同步 C02 表
        public void ReSyncC02()
		{
			// The delay runs on a background thread, so the caller is not blocked.
			Thread thread = new Thread(new ThreadStart(RunReSyncC02));
			thread.Priority = ThreadPriority.Normal;
			thread.IsBackground = true;
			thread.Start();
		}


		private void RunReSyncC02()
		{
			// Each call waits one second longer than the last, from 10 up to 30 seconds, then
			// starts again at 10. At 30 the thread sleeps 30 seconds and the value becomes 31; the
			// next call resets it to 10.
			if (延迟时间 > 最大延迟时间)
			{
				延迟时间 = 最小延迟时间;
			}

			Thread.Sleep((延迟时间++) * 1000);
			ApplicationManager.Instance.ByManualSessionMessageReceived(
                    new CommonMessage(Operations.SubSessionRequest));
		}

		/// <summary>
		/// 获取同步数据的媒介。
		/// </summary>
		private SyncDatabaseEventArgs GetSyncArgs(SyncState state, int transId, string tableName, ArrayList c0216s)
		{
			SyncDatabaseEventArgs args = new SyncDatabaseEventArgs(state, transId, tableName, c0216s);
			return args;
		}


		#region 处理数据的辅助方法

		private DataRow FindDataRow(DataColumn[] dcPrimarys, DataRowCollection srcColl, DataRow desRow, out object[] values)
		{
			// Reads the key values from the received row by column name, in the key's column
			// order. The result is the matching local row, or null when none exists.
			object[] objValues = new object[dcPrimarys.Length];
			for (int i=0; i<objValues.Length; i++)
			{
				objValues[i] = desRow[dcPrimarys[i].ColumnName];
			}
			
			values = objValues;
			return srcColl.Find(objValues);
		}

		private OleDbDataAdapter CreateDataAdapter(OleDbConnection conn, string selSql, string tableName, ref DataSet ds, params DataSet[] dataSets)
		{
			// For these three tables the caller's filtered select is replaced with a select of the
			// whole table.
			if (tableName == "B02" || tableName == "B04" || tableName == "B11")
			{
				selSql = string.Format("SELECT * FROM {0}", tableName);
			}

			OleDbDataAdapter dataAdapter = new OleDbDataAdapter();
			OleDbCommand selCommand = new OleDbCommand(selSql, conn);

			dataAdapter.SelectCommand = selCommand;
			foreach (DataSet tempDataSet in dataSets)
			{
				dataAdapter.FillSchema(tempDataSet, SchemaType.Source, tableName);
			}
			// FillSchema with SchemaType.Source loads the key columns that FindDataRow depends on.
			// Fill then loads the rows selected above.
			dataAdapter.FillSchema(ds, SchemaType.Source, tableName);

			dataAdapter.Fill(ds, tableName);

			// OleDbCommandBuilder builds the insert, update and delete commands from the select.
			// Update later uses these commands to write the merged rows.
			OleDbCommandBuilder cb = new OleDbCommandBuilder(dataAdapter);
			dataAdapter.UpdateCommand = cb.GetUpdateCommand();
			dataAdapter.InsertCommand = cb.GetInsertCommand();
			dataAdapter.DeleteCommand = cb.GetDeleteCommand();

			return dataAdapter;
		}

		private OleDbDataAdapter CreateDataAdapter2(OleDbConnection conn, string selSql, string newestTime, string tableName, ref DataSet ds, params DataSet[] dataSets)
		{
			if (tableName == "B02" || tableName == "B04")
			{
				selSql = string.Format("SELECT * FROM {0}", tableName);
			}

			OleDbDataAdapter dataAdapter = new OleDbDataAdapter();
			OleDbCommand selCommand = new OleDbCommand(selSql, conn);

			// The select text is expected to contain a single OleDb placeholder. OleDb binds
			// parameters by position, so the "@tm" name is not used for matching.
			OleDbParameter time = new OleDbParameter("@tm", OleDbType.Date);
			time.Value = DateTime.Parse(newestTime);
			selCommand.Parameters.Add(time);

			dataAdapter.SelectCommand = selCommand;
			foreach (DataSet tempDataSet in dataSets)
			{
				dataAdapter.FillSchema(tempDataSet, SchemaType.Source, tableName);
			}
			dataAdapter.FillSchema(ds, SchemaType.Source, tableName);

			dataAdapter.Fill(ds, tableName);

			OleDbCommandBuilder cb = new OleDbCommandBuilder(dataAdapter);
			dataAdapter.UpdateCommand = cb.GetUpdateCommand();
			dataAdapter.InsertCommand = cb.GetInsertCommand();
			dataAdapter.DeleteCommand = cb.GetDeleteCommand();

			return dataAdapter;
		}

		private void DisposeDataAdapter(OleDbDataAdapter adapter)
		{
			adapter.SelectCommand.Dispose();
			adapter.UpdateCommand.Dispose();
			adapter.InsertCommand.Dispose();
			adapter.DeleteCommand.Dispose();

			adapter.Dispose();
		}

		/// <summary>
		/// 转义 SQL 字符串中的单引号。
		/// </summary>
		private static string EscapeSqlValue(string value)
		{
			// Doubles each single quote so a value can sit inside a quoted SQL literal; for
			// example a'b becomes a''b. Null is returned unchanged.
			return value == null ? null : value.Replace("'", "''");
		}

		#endregion

		private void Run()
		{
			try
			{
				bool exit = false;
				WaitHandle[] handles = new WaitHandle[2];
				handles[0] = runEvent;
				handles[1] = stopEvent;

				while(! exit)
				{
					// WaitAny returns the lowest index that is signalled, so 0 means work is
					// queued and 1 means Stop was called.
					int result = WaitHandle.WaitAny(handles);
					switch(result)
					{
						case 0:
							lock (tableNameQueue.SyncRoot)
							{
								// An empty queue ends the work cycle. The events are reset and the
								// session is closed, so the next Sync opens a new session.
								if (tableNameQueue.Count == 0) 
								{
									syncEvent.Reset();
									runEvent.Reset();
									SessionHelper.UnLoadEvent(tempSession, this);
									SessionHelper.Stop(tempSession);
									tempSession = null;
									break;
								}
							}

							if (tempSession == null)
							{
								tempSession = SessionHelper.Start(this);
							}
							else
							{
								SessionHelper.ValidateAccount(tempSession, ref hasPendingOperation, Operations.SyncDatabaseRequest);
							}

							try
							{
								// Waits up to 同步超时时间 seconds, 60 by default, for StopNet to signal
								// that the round has ended.
								if (! syncEvent.WaitOne(同步超时时间 * 1000))
								{
									SyncTimedOut();
									break;
								}
								
								lock(tableNameQueue.SyncRoot)
								{
									if (tableNameQueue.Count > 0)
									{
										SyncTask syncTask = tableNameQueue.Peek() as SyncTask;
										if (! syncTask.SyncSuccess)
										{
											// Failed rounds accumulate on the task. Successful
											// rounds reset the count to 0. The break leaves the
											// switch, and finally still resets syncEvent.
											if ((++syncTask.RetrySyncTimes) > 3)
											{
												LogManager.Instance.Write(LogLevel.Warning, 
													"同步表 " + syncTask.TableName + " 已经超过 3 次，放弃该表的同步。");
												tableNameQueue.Dequeue();
												break;
											}
										}

										else
										{
											syncTask.RetrySyncTimes = 0;
										}

										// A successful task leaves the queue unless the M00 repeat
										// is active. A failed task stays at the head and is sent
										// again on the next round.
										if (! _isContinueSyncing && syncTask.SyncSuccess)
										{
											tableNameQueue.Dequeue();
										}
									}
								}
							}
							catch (Exception ex)
							{
								LogManager.Instance.Write(LogLevel.Error, ex);
							}
							finally
							{
								// Resetting syncEvent here means a signal from this round cannot
								// end the wait of the next one.
								syncEvent.Reset();
							}
							break;

						case 1: 
						{
							exit = true;
							break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				SessionHelper.ProcessException(ex);
			}
		}

		#region 获取数量

		/// <summary>
		/// 将指定数据表的记录数。
		/// </summary>
		/// <param name="tableName"></param>
		/// <returns></returns>
		private int GetTableCount(string tableName)
		{
			// Counts all of the user's rows in the table. The helper returns 0 if the query fails.
			string sql = string.Format("SELECT COUNT(*) FROM {0} WHERE {0}01 = '{1}'", tableName, 
                          EscapeSqlValue(ApplicationManager.Instance.Account.Username));
			return this.GetSpecialTableCount(sql);
		}

		/// <summary>
		/// 获取指定时间有多少条记录。
		/// </summary>
		/// <param name="tableName">表名称。</param>
		/// <param name="newestTime">时间。</param>
		/// <returns></returns>
		private int GetTableCount(string tableName, string newestTime, string valField)
		{
			// An empty time means the user has no local rows yet, so the count is 0 without
			// querying.
			if (newestTime == string.Empty)
			{
				return 0;
			}

			// The time parameter is written on the left side of the comparison. The query
			// therefore counts the user's rows whose sync column is earlier than newestTime.
			string sql = string.Format("SELECT COUNT(*) FROM {0} WHERE {0}01 = '{1}' AND {2} > {3}", tableName,
                          EscapeSqlValue(ApplicationManager.Instance.Account.Username), "@tm", valField);
			int count = 0;

			using(OleDbConnection conn = DBObject.GetConnection())
			{
				try
				{
					conn.Open();

					using(OleDbCommand selCommand = new OleDbCommand(sql, conn))
					{
						OleDbParameter time = new OleDbParameter("@tm", OleDbType.Date);
						time.Value = DateTime.Parse(newestTime);
						selCommand.Parameters.Add(time);

						count = Convert.ToInt32(selCommand.ExecuteScalar());
						selCommand.Dispose();
					}
				}
				catch (Exception ex)
				{
					LogManager.Instance.Write(LogLevel.Error, ex);
				}
				finally
				{
					conn.Close();
				}
			}

			return count;
		}

		/// <summary>
		/// 通过 sql 获取数据记录条数。
		/// </summary>
		/// <param name="sql"></param>
		/// <returns></returns>
		private int GetSpecialTableCount(string sql)
		{
			int count = 0;

			using(OleDbConnection conn = DBObject.GetConnection())
			{
				try
				{
					conn.Open();

					using(OleDbCommand selCommand = new OleDbCommand(sql, conn))
					{
						count = Convert.ToInt32(selCommand.ExecuteScalar());
						selCommand.Dispose();
					}
				}
				catch (Exception ex)
				{
					LogManager.Instance.Write(LogLevel.Error, ex);
				}
				finally
				{
					conn.Close();
				}
			}

			return count;
		}

		#endregion

		#region 获取最新的更新时间的方法

		/// <summary>
		/// 获取本地数据最新的同步时间。
		/// </summary>
		/// <param name="tableName"></param>
		/// <returns></returns>
		private string GetLocalNewestSyncTime(string tableName)
		{
			// MAX returns DBNull when the user has no rows, and DBNull turns into an empty string
			// below. Otherwise the value is formatted to milliseconds, such as 2000/01/02
			// 03:04:05.006. If the query fails, an empty string is returned.
			string sql = string.Format("SELECT MAX({0}) FROM {1} WHERE {1}01 = '{2}'", 
                    syncFieldNameHashtable[tableName], tableName, EscapeSqlValue(ApplicationManager.Instance.Account.Username));
			using(OleDbConnection conn = DBObject.GetConnection())
			{
				try
				{
					conn.Open();

					using(OleDbCommand selCommand = new OleDbCommand(sql, conn))
					{
						object dateTime = selCommand.ExecuteScalar();
                      
						string reply = dateTime.ToString();
						if (reply != string.Empty)
						{
							reply = Convert.ToDateTime(dateTime).ToString("yyyy/MM/dd HH:mm:ss.fff");
						}

						selCommand.Dispose();
						return reply;
					}
				}
				catch (Exception ex)
				{
					LogManager.Instance.Write(LogLevel.Error, ex);
				}
				finally
				{
					conn.Close();
				}
			}

			return string.Empty;
		}

		#endregion

		#region 处理从压缩数据得到的数据集合、序列化二进制数据到数据集合的方法

		/// <summary>
		/// 处理从压缩数据得到的数据集合。
		/// </summary>
		/// <param name="bytes">压缩后的数据。</param>
		/// <param name="uncompressedSize">解压缩后的数据大小。</param>
		/// <returns></returns>
		private DataSet GetUnSerialDataSet(byte[] bytes, int uncompressedSize)
		{
			// bytes must be non-empty, because the fixed statement pins its first element.
			// uncompressedSize is passed by reference and receives the length zlib actually wrote.
			byte[] uncompressBytes = new byte[uncompressedSize];   

			unsafe 
			{
				fixed (byte* pBytes = &(bytes[0]))
				{
					int state = uncompress(uncompressBytes, ref uncompressedSize, pBytes, bytes.Length);
					
					if (state != Z_OK) 
					{
						throw new UncompressePacktException(state);
					}
				}
			}
            
			// Deserialization goes through SyncDataBinder, so only the listed type names can be
			// resolved.
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.Binder = new SyncDataBinder();
			DataSet ds;
          
			using(MemoryStream ms = new MemoryStream(uncompressBytes))
			{
				ds = formatter.Deserialize(ms) as DataSet;
				ms.Close();
			}

			return ds;
		}

		/// <summary>
		/// 只让数据集和它序列化时带的类型反序列化，其他类型一律拒绝。
		/// </summary>
		private class SyncDataBinder : SerializationBinder
		{
			private static readonly Type[] allowedTypes = { typeof(DataSet), typeof(SerializationFormat),
				typeof(SchemaSerializationMode), typeof(PropertyCollection), typeof(Version), typeof(ArrayList), typeof(BitArray), typeof(Hashtable) };

			/// <summary>
			/// Types are matched by full name only; the assembly name is not checked. Any name not
			/// in the list throws SerializationException and stops deserialization.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				foreach (Type type in allowedTypes)
				{
					if (type.FullName == typeName)
						return type;
				}
				throw new SerializationException(typeName);
			}
		}
      
		/// <summary>
		/// These are native zlib functions using the cdecl calling convention. As in zlib,
		/// destLength is both the size of the destination buffer and the length written into it.
		/// </summary>
		[DllImport("ZLIB1.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern unsafe int compress2(byte* dest, ref int destLength, byte[] source, int sourceLength, int compressLevel);

		[DllImport("ZLIB1.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern unsafe int uncompress(byte[] dest, ref int destLength, byte* source, int sourceLength);

		[DllImport("ZLIB1.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern int compressBound(int sourceLength);

		[DllImport("ZLIB1.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern string zlibVersion();
		#endregion

		/// <summary>
		/// 延迟创建唯一的同步实例。
		/// </summary>
		class Nested
		{
			/// <summary>
			/// The static constructor runs on first access to Instance. That access creates the
			/// instance and starts its worker thread.
			/// </summary>
			static Nested()
			{
				instance = new SyncDatabase();
			}
			internal static readonly SyncDatabase instance;
		}
      
		public static SyncDatabase Instance
		{
			get
			{
				return Nested.instance;
			}
		}


		// 表名称和其应该更新的最新记录的列名。    
		private Hashtable syncFieldNameHashtable;

		// 用来同步数据表的队列。
		private Queue tableNameQueue;

		private int uniqueId;

		/// <summary>
		/// runEvent stays signalled while work is queued. syncEvent ends one timed wait in Run.
		/// stopEvent is never reset, so once it is set the worker loop exits.
		/// </summary>
		private ManualResetEvent runEvent;
		private ManualResetEvent syncEvent;
		private ManualResetEvent stopEvent;

		/// <summary>
		/// The session Run opened for syncing. It is set to null whenever the session is dropped,
		/// so the next round starts a new one.
		/// </summary>
		private ISession tempSession;

		/// <summary>
		/// While this is true, Run keeps a successful head task queued. Only the M00 replies and
		/// SyncTimedOut change it.
		/// </summary>
		public bool _isContinueSyncing;
	}
}
