/*
 * Synchronises named tables through the shared SyncDatabase singleton and tracks each table's
 * transaction id until every one has reported back. Sync blocks the caller on a ManualResetEvent
 * that its result and timeout handlers set. Async returns at once and only updates the success
 * flag later. Both paths add the ids from GetUniqueIds to the same transIdArrayList. A handler
 * removes an id on success, so a batch completes only when the list is empty, and a failure clears
 * the list. AllTablesAsynced reads the flag, which is false until a batch finishes successfully.
 */
using System;
using System.Collections;
using System.Data.OleDb;
using System.Threading;
using System.Windows.Forms;
using Sydelia.Logger;
using Sydelia.SimTradeV4.Client.OperationLogic;
using System.Collections.Generic;

namespace Sydelia.SimTradeV4.Client.Common
{
    /// <summary>
    /// 帮助进行异步同步指定的数据表，如果同步没有完成的话，会造成客户端的阻塞。
    /// </summary>
    public class SyncTablesHelper
    {
        /// <summary>
        /// 同步数据表的事件通知
        /// </summary>
        private ManualResetEvent m_synTableEvent;

        /// <summary>
        /// 表示对所有指定的表同步成功
        /// </summary>
        private bool m_bSyncSuccess;

        /// <summary>
        /// Pending transaction ids of the current batch, shared by Sync, Async and both handler
        /// pairs. The Contains checks in the handlers ignore results for ids that are not in it.
        /// </summary>
        private ArrayList transIdArrayList = null;

        /// <summary>
        /// 取得数据表同步的结果，如果客户端所有的数据表都同步成功，返回true；否则返回false。
        /// 注意，不要在同步数据过程中调用该属性，否则会影响数据表的同步。
        /// </summary>
        public bool AllTablesAsynced
        {
            get
            {
                return m_bSyncSuccess;
            }
        }

        /// <summary>
        /// 初始化SyncTablesHelper类的新实例。
        /// </summary>
        public SyncTablesHelper()
        {
            // Neither Sync nor Async resets this flag, so AllTablesAsynced keeps the previous
            // batch's outcome until a handler of the new batch changes it.
            m_bSyncSuccess = false;
            transIdArrayList = new ArrayList();

            // Created unsignalled so the first Sync call waits. Sync resets it after each wait so
            // the next call blocks again.
            m_synTableEvent = new ManualResetEvent(false);
        }

        // 以异步同步指定的表。
        public void Async(params string[] tableName)
        {
            // Handlers are added on each call and removed when every id succeeds or one fails, so a
            // timed-out call leaves its handlers attached to the shared SyncDatabase.
            SyncDatabase.Instance.SyncResult += new SyncResultEventHandler(AsyncDatabase_SyncResult);
            SyncDatabase.Instance.SyncTimeOut += new SyncTimeOutEventHandler(AsyncDatabase_SyncTimeOut);

            // One id per table name. The result handlers match incoming events against these ids.
            int[] transId = SyncDatabase.Instance.GetUniqueIds(tableName);

            // Ids are recorded before SyncDatabase.Sync starts, so a result raised during or after
            // that call finds its id in the list.
            transIdArrayList.AddRange(transId);

            SyncDatabase.Instance.Sync(tableName, transId);
        }

        /// <summary>
        /// 同步指定的表
        /// </summary>
        /// <param name="tableName">要同步的表的名字。</param>
        /// <returns>布尔值，指定对所有指定的表同步是否成功。 出现超时返回false。</returns>
        public bool Sync(params string[] tableName)
        {
            // These handlers are detached by CancelEvent when the call finishes.
            SyncDatabase.Instance.SyncResult += new SyncResultEventHandler(SyncDatabase_SyncResult);
            SyncDatabase.Instance.SyncTimeOut += new SyncTimeOutEventHandler(SyncDatabase_SyncTimeOut);

            int[] transId = SyncDatabase.Instance.GetUniqueIds(tableName);

            transIdArrayList.AddRange(transId);

            SyncDatabase.Instance.Sync(tableName, transId);

            // Has no timeout of its own. It returns only after a result handler or
            // SyncDatabase_SyncTimeOut calls Set, so it relies on SyncDatabase raising one of
            // those events.
            m_synTableEvent.WaitOne();
            // Reset straight after waking so the event is unsignalled for the next Sync call.
            m_synTableEvent.Reset();

            // Returns the flag written by whichever handler released the wait: true only when
            // every id succeeded, and false after a failure, an exception or a timeout.
            return m_bSyncSuccess;
        }

        // 异步同步表的进度确认。
        private void AsyncDatabase_SyncResult(object sender, SyncDatabaseEventArgs args)
        {
            try
            {
                if (transIdArrayList.Contains(args.TransId))
                {
                    if (args.SyncState == SyncState.Success)
                    {
                        transIdArrayList.Remove(args.TransId);

                        // Example: three tables give three ids. The first two successes leave one
                        // id, and the third empties the list, so only then is the batch marked
                        // successful.
                        if (transIdArrayList.Count == 0)
                        {
                            // Detaching here stops later results from the shared SyncDatabase from
                            // reaching this helper.
                            SyncDatabase.Instance.SyncResult -= new SyncResultEventHandler(AsyncDatabase_SyncResult);
                            SyncDatabase.Instance.SyncTimeOut -= new SyncTimeOutEventHandler(AsyncDatabase_SyncTimeOut);

                            m_bSyncSuccess = true;
                        }
                    }
                    else
                    {
                        LogManager.Instance.Write(LogLevel.WarningLvl, string.Format("异步同步失败的表名：{0}", args.TableName));
                        // One failed table ends this batch, so the success flag stays false.
                        SyncDatabase.Instance.SyncResult -= new SyncResultEventHandler(AsyncDatabase_SyncResult);
                        SyncDatabase.Instance.SyncTimeOut -= new SyncTimeOutEventHandler(AsyncDatabase_SyncTimeOut);
                        transIdArrayList.Clear();
                        m_bSyncSuccess = false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.Instance.Write(LogLevel.ErrorLvl, string.Format("异步同步表的时候发生异常,{0}", ex));
                // An exception only clears the flag. Handlers and pending ids stay, so later
                // successes for the remaining ids can still set it to true.
                m_bSyncSuccess = false;
            }
        }

        // 同步表的进度确认。
        private void SyncDatabase_SyncResult(object sender, SyncDatabaseEventArgs args)
        {
            try
            {
                if (transIdArrayList.Contains(args.TransId))
                {
                    if (args.SyncState == SyncState.Success)
                    {
                        transIdArrayList.Remove(args.TransId);

                        if (transIdArrayList.Count == 0)
                        {
                            // CancelEvent detaches both handlers and empties the id list before
                            // the flag is written and the waiting Sync is released.
                            CancelEvent();
                            m_bSyncSuccess = true;
                            m_synTableEvent.Set();
                        }
                    }
                    else
                    {
                        LogManager.Instance.Write(LogLevel.WarningLvl, string.Format("同步失败的表名：{0}", args.TableName));
                        CancelEvent();
                        m_bSyncSuccess = false;
                        // Set is called before ProcessException so that the blocked Sync call is
                        // released first.
                        m_synTableEvent.Set();
                        SessionHelper.ProcessException(new Exception(string.Format("同步表{0}失败。", args.TableName)));
                    }
                }
            }
            catch (Exception ex)
            {
                // The catch ends the blocking call the same way as a failed table, so Sync returns
                // false.
                LogManager.Instance.Write(LogLevel.ErrorLvl, ex);
                CancelEvent();
                m_bSyncSuccess = false;
                m_synTableEvent.Set();
                SessionHelper.ProcessException(new Exception(string.Format("同步表{0}失败", args.TableName), ex));
            }
        }

        #region 超时的处理

        /// <summary>
        /// 异步同步超时的处理，超时的话返回。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void AsyncDatabase_SyncTimeOut(object sender, SyncDatabaseEventArgs args)
        {
            LogManager.Instance.Write(LogLevel.ErrorLvl, string.Format("异步同步表{0}的时候发生超时。", args.TableName));
            // Pending ids are not cleared here, so a later success for the remaining ids can still
            // set the flag to true.
            m_bSyncSuccess = false;
        }

        /// <summary>
        /// 通用同步超时的处理，超时的话返回。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void SyncDatabase_SyncTimeOut(object sender, SyncDatabaseEventArgs args)
        {
            // A timeout releases the waiting Sync like a failure does, but without logging or
            // calling SessionHelper.
            CancelEvent();
            m_bSyncSuccess = false;
            m_synTableEvent.Set();
        }

        /// <summary>
        /// The handlers call this on every finish path to detach them and drop pending ids.
        /// </summary>
        private void CancelEvent()
        {
            SyncDatabase.Instance.SyncResult -= new SyncResultEventHandler(SyncDatabase_SyncResult);
            SyncDatabase.Instance.SyncTimeOut -= new SyncTimeOutEventHandler(SyncDatabase_SyncTimeOut);
            // After clearing, results still arriving for this batch fail the Contains check and
            // are ignored.
            transIdArrayList.Clear();
        }

        #endregion
    }
}
