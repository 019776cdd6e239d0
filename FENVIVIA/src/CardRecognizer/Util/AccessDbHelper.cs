/*
 * Stores and reads card recognition records in the RecognizeRecord table of a local Access
 * database. RecognizeStep inserts a row keyed by recognizeId through InsertRecord and later
 * rewrites it through SaveRecord. Other callers read rows back by id or by abnormal status, ask
 * whether any row is still unhandled, or delete rows. Enum columns are written as member names and
 * parsed back with Enum.Parse, so stored text has to match a member of RecognizeStatus or
 * AbnormalType. When every retry fails, the public methods end quietly: readers return null or
 * false, and writers simply return.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using FENVIVIA.CardRecognizer.Model.ClientRecognize;


namespace FENVIVIA.CardRecognizer.Util
{
    /// <summary>
    /// Wraps the local ClientRecognize.mdb through one shared OleDbConnection. Each public method
    /// opens and closes that connection around its own command, one caller at a time. It retries a fixed number of times
    /// with a pause, and the exception from each failed try is swallowed.
    /// </summary>
    internal class AccessDbHelper
    {
        /// <summary>
        /// The single connection every method uses. Each try opens it and closes it again,
        /// including on failure. An Open call on a connection that is already open throws, so a
        /// missed Close would make every later try fail.
        /// </summary>
        private OleDbConnection conn;
        /// <summary>
        /// Command field reassigned by each write path. The read methods declare their own local da
        /// instead.
        /// </summary>
        OleDbCommand da;
        /// <summary>
        /// Created by the Instance getter on first access and reused for the rest of the process.
        /// </summary>
        private static AccessDbHelper instance = null;
        public static AccessDbHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AccessDbHelper();
                }
                return instance;
            }
        }
        private AccessDbHelper()
        {
            var cardLocalHostBaseDirectory = Application.StartupPath;
            // The database file is ClientRecognize.mdb in the application's startup folder, opened
            // through the Jet 4.0 OLE DB provider.
            string connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + cardLocalHostBaseDirectory + "\\ClientRecognize.mdb";
            conn = new OleDbConnection(connectionString);
        }


        /// <summary>
        /// 更新卡片原始识别结果
        /// </summary>
        /// <param name="recognizeId"></param>
        /// <param name="oriRecognizeResult"></param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void UpdateOriRecognizeResult(string recognizeId, string oriRecognizeResult)
        {
            // Up to 6 tries, 300 ms apart. If all of them fail, the method returns with no row
            // changed and no error.
            var tryTime = 6;

            while (tryTime > 0)
            {
                try
                {
                    // OLE DB binds the ? placeholders by position and ignores the "@" parameter
                    // names. The parameters below must be added in placeholder order: value first,
                    // then id.
                    var updateSql = "update RecognizeRecord set ";
                    updateSql += "oriRecognizeResult=? ";
                    updateSql += "where recognizeId=?; ";

                    conn.Open();
                    da = new OleDbCommand();
                    da.CommandText = updateSql;
                    da.Connection = conn;
                    da.Parameters.AddWithValue("@oriRecognizeResult", oriRecognizeResult ?? string.Empty);
                    da.Parameters.AddWithValue("@recognizeId", recognizeId ?? string.Empty);
                    // An id that matches no row updates zero rows without an error, so that case
                    // ends the loop as a success.
                    da.ExecuteNonQuery();
                    conn.Close();
                    break;
                }
                catch (Exception e)
                {
                    // Close on a connection that never opened does nothing. Here it resets the
                    // connection so the next try can call Open again.
                    conn.Close();
                    Thread.Sleep(300);
                    --tryTime;
                    continue;
                }
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool HasUnhandledResult()
        {
            var tryTime = 6;

            while (tryTime > 0)
            {
                try
                {
                    string recognizeId = null;
                    conn.Open();
                    // Enum values are concatenated as their names. A row counts as unhandled when
                    // its status text is neither of those two names.
                    var query = "select recognizeId from RecognizeRecord where recognizeStatus <> '" + RecognizeStatus.Recognized + "' and recognizeStatus <> '" + RecognizeStatus.RecognizedAfterHandle + "';";
                    var da = new OleDbDataAdapter(query, conn);
                    DataTable results = new DataTable("RecognizeResult");
                    da.Fill(results);
                    foreach (DataRow dr in results.Rows)
                    {
                        recognizeId = dr["recognizeId"].ToString();
                    }
                    conn.Close();
                    // The loop only keeps the last id. DBNull.ToString() gives an empty string,
                    // not null, so any returned row makes the result true, and an empty table
                    // gives false.
                    return recognizeId != null;
                }
                catch (Exception e)
                {
                    conn.Close();
                    Thread.Sleep(300);
                    --tryTime;
                    continue;
                }
            }
            // Reached only after 6 failed tries. This false is the same answer as "no unhandled
            // rows".
            return false;

        }


        /// <summary>
        /// 查询异常结果
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public System.Collections.Generic.List<RecognizeRecord> QueryAbnormalResult()
        {
            // Twelve tries here, twice the usual count, which adds up to about 3.6 s of pauses
            // before giving up.
            var tryTime = 12;

            while (tryTime > 0)
            {
                try
                {
                    var abnormalRecordList = new System.Collections.Generic.List<RecognizeRecord>();
                    conn.Open();
                    var query = "select * from RecognizeRecord where recognizeStatus = '" + RecognizeStatus.Abnormal + "';";
                    OleDbCommand Command = new OleDbCommand(query, conn);
                    OleDbDataReader dr = Command.ExecuteReader();
                    while (dr.Read())
                    {
                        RecognizeRecord record = new RecognizeRecord();
                        record.recognizeId = dr["recognizeId"].ToString();
                        record.frontPath = dr["frontPath"].ToString();
                        record.backPath = dr["backPath"].ToString();
                        record.recognizeResult = dr["recognizeResult"].ToString();
                        // Enum.Parse throws on empty or unknown text. The throw lands in the catch
                        // below and the whole query is retried from the first row.
                        record.recognizeStatus = (RecognizeStatus)Enum.Parse(typeof(RecognizeStatus), dr["recognizeStatus"].ToString());
                        record.abnormalTrace = dr["abnormalTrace"].ToString();
                        record.abnormalType = (AbnormalType)Enum.Parse(typeof(AbnormalType), dr["abnormalType"].ToString());
                        abnormalRecordList.Add(record);
                    }
                    dr.Close();
                    conn.Close();
                    return abnormalRecordList;
                }
                catch (Exception e)
                {
                    conn.Close();
                    Thread.Sleep(300);
                    --tryTime;
                    continue;
                }
            }
            // Null means every try failed. An empty list means the query ran and found no Abnormal
            // rows.
            return null;
        }

        /// <summary>
        /// 根据 RecognizeId 返回识别结果
        /// </summary>
        /// <param name="recognizeId">识别接口返回的 recognizeId</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public RecognizeRecord GetRecognizeRecord(string recognizeId)
        {
            var tryTime = 6;

            while (tryTime > 0)
            {
                try
                {
                    conn.Open();
                    // The id is passed as a positional parameter rather than concatenated into the
                    // text.
                    var query = "select * from RecognizeRecord where recognizeId = ?;";

                    var da = new OleDbDataAdapter(query, conn);
                    da.SelectCommand.Parameters.AddWithValue("@recognizeId", recognizeId ?? string.Empty);
                    DataTable results = new DataTable("RecognizeResult");
                    da.Fill(results);

                    // The record is created before the loop. If no row matches, a RecognizeRecord
                    // with default fields is returned, not null. If several rows share the id, the
                    // last one read wins.
                    var record = new RecognizeRecord();
                    foreach (DataRow dr in results.Rows)
                    {
                        record.recognizeId = dr["recognizeId"].ToString();
                        record.frontPath = dr["frontPath"].ToString();
                        record.backPath = dr["backPath"].ToString();
                        record.recognizeResult = dr["recognizeResult"].ToString();
                        record.recognizeStatus = (RecognizeStatus)Enum.Parse(typeof(RecognizeStatus), dr["recognizeStatus"].ToString());
                        record.abnormalTrace = dr["abnormalTrace"].ToString();
                        record.abnormalType = (AbnormalType)Enum.Parse(typeof(AbnormalType), dr["abnormalType"].ToString());
                        // Only this reader fills oriRecognizeResult; QueryAbnormalResult leaves it
                        // unset.
                        record.oriRecognizeResult = dr["oriRecognizeResult"].ToString();
                    }
                    conn.Close();
                    return record;
                }
                catch (Exception e)
                {
                    Console.WriteLine("*************** 获取数据出异常 **************");
                    conn.Close();
                    Thread.Sleep(300);
                    --tryTime;
                    continue;
                }
            }
            // Null is returned only after 6 failed tries, never for a missing id.
            return null;
        }

        /// <summary>
        /// 删除所有识别结果
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void DeleteRecognizeResult()
        {
            var tryTime = 6;

            while (tryTime > 0)
            {
                try
                {
                    // "where 1 = 1" matches every row, so the whole table is emptied.
                    var deleteSql = "delete from RecognizeRecord where 1 = 1;";

                    conn.Open();
                    da = new OleDbCommand();
                    da.CommandText = deleteSql;
                    da.Connection = conn;
                    da.ExecuteNonQuery();
                    conn.Close();
                    break;
                }
                catch (Exception e)
                {
                    conn.Close();
                    Thread.Sleep(300);
                    --tryTime;
                    continue;
                }
            }
        }

        /// <summary>
        /// 删除识别结果
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void DeleteRecognizeResultById(string recognizeId)
        {
            // Three tries, 500 ms apart, unlike the 6 × 300 ms used by most other methods.
            var tryTime = 3;

            while (tryTime > 0)
            {
                try
                {
                    var deleteSql = "delete from RecognizeRecord where recognizeId = ?;";

                    conn.Open();
                    da = new OleDbCommand();
                    da.CommandText = deleteSql;
                    da.Connection = conn;
                    da.Parameters.AddWithValue("@recognizeId", recognizeId ?? string.Empty);
                    da.ExecuteNonQuery();
                    conn.Close();
                    break;
                }
                catch (Exception e)
                {
                    conn.Close();
                    Thread.Sleep(500);
                    --tryTime;
                    continue;
                }
            }
        }

        /// <summary>
        /// 删除识别结果
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void DeleteRecognizeResultByAbnormalType(AbnormalType abnormalType)
        {
            var tryTime = 3;

            while (tryTime > 0)
            {
                try
                {
                    // The enum name is compared as quoted text, matching how InsertRecognizeResult
                    // stores abnormalType.ToString().
                    var deleteSql = "delete from RecognizeRecord where abnormalType = '" + abnormalType + "';";

                    conn.Open();
                    da = new OleDbCommand();
                    da.CommandText = deleteSql;
                    da.Connection = conn;
                    da.ExecuteNonQuery();
                    conn.Close();
                    break;
                }
                catch (Exception e)
                {
                    conn.Close();
                    Thread.Sleep(500);
                    --tryTime;
                    continue;
                }
            }
        }

        /// <summary>
        /// 保存卡片信息
        /// </summary>
        /// <param name="recognizeRecord"></param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void SaveRecord(RecognizeRecord recognizeRecord)
        {
            // UpdateRecognizeResult closes the connection and rethrows on failure, so this loop
            // only has to pause and count down. After 6 failures the record is left as it was.
            var tryTime = 6;

            while (tryTime > 0)
            {
                try
                {
                    UpdateRecognizeResult(recognizeRecord);
                    break;
                }
                catch (Exception e)
                {
                    Thread.Sleep(300);
                    --tryTime;
                    continue;
                }
            }
        }

        /// <summary>
        /// 保存卡片信息
        /// </summary>
        /// <param name="recognizeRecord"></param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void InsertRecord(RecognizeRecord recognizeRecord)
        {
            // Same retry pattern as SaveRecord, wrapped around InsertRecognizeResult.
            var tryTime = 6;

            while (tryTime > 0)
            {
                try
                {
                    InsertRecognizeResult(recognizeRecord);
                    break;
                }
                catch (Exception e)
                {
                    Thread.Sleep(300);
                    --tryTime;
                    continue;
                }
            }
        }

        /// <summary>
        /// Not marked Synchronized itself. It is called only from InsertRecord, which already holds
        /// the instance lock.
        /// </summary>
        private void InsertRecognizeResult(RecognizeRecord recognizeRecord)
        {
            try
            {
                // Eight placeholders in column order. The parameters below follow the same order
                // because OLE DB binds by position.
                var insertSql = "Insert Into RecognizeRecord(recognizeId,frontPath,backPath,recognizeResult,recognizeStatus,abnormalTrace,abnormalType,oriRecognizeResult) Values(?, ?, ?, ?, ?, ?, ?, ?)";

                conn.Open();
                da = new OleDbCommand();
                da.CommandText = insertSql;
                da.Connection = conn;
                da.Parameters.AddWithValue("@recognizeId", recognizeRecord.recognizeId ?? string.Empty);
                da.Parameters.AddWithValue("@frontPath", recognizeRecord.frontPath ?? string.Empty);
                da.Parameters.AddWithValue("@backPath", recognizeRecord.backPath ?? string.Empty);
                da.Parameters.AddWithValue("@recognizeResult", recognizeRecord.recognizeResult ?? string.Empty);
                // Status and abnormal type are stored as member names, which Enum.Parse in the
                // readers turns back into enum values.
                da.Parameters.AddWithValue("@recognizeStatus", recognizeRecord.recognizeStatus.ToString());
                // Text columns get an empty string instead of null. The update path relies on this
                // for abnormalTrace, because Access's + operator yields Null when either side is
                // Null.
                da.Parameters.AddWithValue("@abnormalTrace", recognizeRecord.abnormalTrace ?? string.Empty);
                da.Parameters.AddWithValue("@abnormalType", recognizeRecord.abnormalType.ToString());
                da.Parameters.AddWithValue("@oriRecognizeResult", recognizeRecord.oriRecognizeResult ?? string.Empty);
                da.ExecuteNonQuery();
                conn.Close();
            }
            catch (Exception e)
            {
                conn.Close();
                // Rethrown so the retry loop in InsertRecord sees the failure.
                throw e;
            }
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="recognizeRecord"></param>
        private void UpdateRecognizeResult(RecognizeRecord recognizeRecord)
        {
            try
            {
                var updateSql = "update RecognizeRecord set ";
                updateSql += "frontPath=? ,";
                updateSql += "backPath=? ,";
                updateSql += "recognizeResult=? ,";
                updateSql += "recognizeStatus=? ,";
                // Appends to the existing trace rather than replacing it. For example, a row
                // inserted with an empty trace and then saved twice, with None and then
                // PageNoUnrecognized, ends up as ",None,PageNoUnrecognized".
                updateSql += "abnormalTrace=abnormalTrace+? ,";
                updateSql += "abnormalType=? ";
                updateSql += "where recognizeId=?; ";

                conn.Open();
                da = new OleDbCommand();
                da.CommandText = updateSql;
                da.Connection = conn;
                // Seven parameters in placeholder order, with recognizeId last to match the where
                // clause. oriRecognizeResult is not in the set list, so the raw result written at
                // insert time is kept.
                da.Parameters.AddWithValue("@frontPath", recognizeRecord.frontPath ?? string.Empty);
                da.Parameters.AddWithValue("@backPath", recognizeRecord.backPath ?? string.Empty);
                da.Parameters.AddWithValue("@recognizeResult", recognizeRecord.recognizeResult ?? string.Empty);
                da.Parameters.AddWithValue("@recognizeStatus", recognizeRecord.recognizeStatus.ToString());
                da.Parameters.AddWithValue("@abnormalTrace", "," + recognizeRecord.abnormalType.ToString());
                da.Parameters.AddWithValue("@abnormalType", recognizeRecord.abnormalType.ToString());
                da.Parameters.AddWithValue("@recognizeId", recognizeRecord.recognizeId ?? string.Empty);
                da.ExecuteNonQuery();
                conn.Close();
            }
            catch (Exception e)
            {
                conn.Close();
                // Rethrown so SaveRecord's retry loop sees the failure after the connection is
                // closed.
                throw e;
            }
        }
    }
}
