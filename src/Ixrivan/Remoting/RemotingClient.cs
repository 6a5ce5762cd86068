/*
 * Keeps one shared client per process that reads endpoint URLs from the "remoting" configuration
 * section and builds proxies for the database, report and process services. Most methods pass the
 * database type, connection string and SQL or procedure name to those proxies. Query results are
 * checked for a null DataSet and reduced to their first table, and Execute turns a -1 result into
 * an exception. The DbCmd methods work as a session: DbCmdStart returns an id that later query,
 * execute and procedure calls pass, and DbCmdClose is given last.
 */
using System;
using System.Collections;
using System.Data;
using System.Configuration ;
using System.IO;

using Ixrivan;
using Ixrivan.DB ;
using Ixrivan.Database.IRemoting ;

namespace Ixrivan.Remoting{
	using Hashtable=System.Collections.Hashtable;
	/// <summary>
	/// for client, restore the instance of reference table
	/// </summary>
	public class RemotingClient{
		/// <summary>
		/// Set lazily by Instance on first access and reused for every later access.
		/// </summary>
		private static RemotingClient _instance;
		private static readonly object _instanceLock=new object();
		private IRemotingDatabase _database ;
		private IRemotingReport _report;
		private IRemotingProcess _process;
		/// <summary>
		/// Activator.GetObject only builds a proxy from the URL, so a bad endpoint shows up at the
		/// first remote call. The section must cast to IDictionary, and a missing key yields a null
		/// URL.
		/// </summary>
		private RemotingClient(){
			//connect to remoting server
			IDictionary proxy=(IDictionary) ConfigurationManager.GetSection("remoting");
			
			_database=(IRemotingDatabase) Activator.GetObject(typeof(IRemotingDatabase),
				(string) proxy["database"]);
			_report=(IRemotingReport) Activator.GetObject(typeof(IRemotingReport),
				(string) proxy["report"]);
			_process=(IRemotingProcess) Activator.GetObject(typeof(IRemotingProcess),
				(string) proxy["process"]);
		}
		public static RemotingClient Instance{
			get{
				// Locked, so two threads arriving together share one client.
				lock(_instanceLock){
					if(_instance==null) _instance=new RemotingClient();
				}
				return _instance;
			}
		}
		public void BeginTransaction()
		{
		}
		public void EndTransaction()
		{
		}
		public bool TableExists(string dbtype, string connectstring , string  tableName)
		{
			return true;
		}
		public bool ColumnExists (string dbtype, string connectstring , string tableName, string colName)
		{
			return true;
		}
		/// <summary>
		/// A null DataSet from the server means failure and becomes an exception naming the SQL. A
		/// DataSet with no tables throws on the index instead.
		/// </summary>
		public DataTable QueryTable (string dbtype, string connectstring ,string sqlText , ArrayList pars)
		{
			DataSet ds=_database.QueryDataSet(dbtype, connectstring ,sqlText,pars);
			if(ds==null)
				throw new Exception("[ERROR] in: "+sqlText);
			return ds.Tables[0];
		}
		public DataView Query (string dbtype, string connectstring ,string sqlText, ArrayList pars)
		{
			// The view returned is the DefaultView of this same table, so sorting or filtering it
			// acts on that table's default view.
			DataTable tbl=QueryTable (dbtype, connectstring ,sqlText,pars);
			return tbl.DefaultView;
		}
		public DataView QuerySp (string dbtype, string connectstring ,string sqlText, Hashtable pars)
		{
			return null;
		}
		public object QueryScalar (string dbtype, string connectstring ,string sqlText, ArrayList param)
		{
			return _database.QueryScalar(dbtype, connectstring ,sqlText,param);
		}
		public int Execute(string dbtype, string connectstring ,string sqlText, ArrayList pars)
		{
			int tmp =_database.Execute(dbtype, connectstring ,sqlText,pars);
			// The server signals failure with -1. Any other count, including 0, is returned
			// unchanged.
			if (tmp ==-1) throw new Exception ("执行失败。");
			return tmp;
		}
		public int ExecuteReturnID(string dbtype, string connectstring ,string sqlText, params object[] pars)
		{
			return 0;
		}
		public int ExecuteReturnID(string dbtype, string connectstring ,string str, ArrayList paras)
		{
			return 0;
		}
		public object ExecProc (string dbtype, string connectstring ,string procname, Hashtable pars)
		{
			return _database.ExecProc(dbtype, connectstring ,procname, pars);			
		}
		public object ExecProc (string dbtype, string connectstring ,string procname, ArrayList pars)
		{
			return _database.ExecProc(dbtype, connectstring ,procname, pars);			
		}
		/// <summary>
		/// Returns null without a call when no report proxy is held. A server error is rethrown as
		/// a plain Exception whose message carries the report id and the inner message and stack
		/// trace, so the inner exception type is not kept.
		/// </summary>
		public MemoryStream QueryCReport(string dbtype, string connectstring, string dbserver, string dbname,
			string userid,string password, int reportid, Hashtable pars)
		{
			MemoryStream ms;
			if(_report!=null)
			{
				try
				{
					ms=_report.QueryCReport(dbtype, connectstring,dbserver,dbname,userid,password,reportid,pars);
				}
				catch(Exception e)
				{
					throw(new Exception("RemotingClient.QueryCReport: ReportID="+reportid+"\r\n"+e.Message + "\r\n" + e.StackTrace));
				}
			}
			else return null;
			return ms;
		}
		public string AuthenticateLDAP(string account, string password, string defdomain)
		{
			return _database.AuthenticateLDAP(account, password, defdomain);
		}
		/// <summary>
		/// The returned id names a server-side session that the other DbCmd methods take instead of
		/// a type and connection string.
		/// </summary>
		public long DbCmdStart(string dbtype, string connectstring )
		{
			return	_database.DbCmdStart(dbtype, connectstring );
		}
		public DataView DbCmdQuery(long processid,string sqlText, ArrayList pars)
		{
			
			DataSet ds =_database.DbCmdQuery(processid,sqlText,pars);
			if(ds==null)	throw new Exception("[ERROR] in: "+sqlText);
			return ds.Tables[0].DefaultView;
		}
		public object DbCmdQueryScalar(long processid,string sqlText, ArrayList param)
		{
			DataSet ds =_database.DbCmdQuery(processid,sqlText,param);
			if(ds==null) throw new Exception("[ERROR] in: "+sqlText);
			// This is the first column of the first row. An empty result throws here rather than
			// returning null.
			return ds.Tables[0].Rows[0][0];
		}
		public int DbCmdExecute (long processid,string sqlText, ArrayList pars)
		{
			return _database.DbCmdExecute(processid,sqlText,pars);
		}
		public object DbCmdExecProc (long processid, string procname, Hashtable pars)
		{
			return ((IRemotingProcess)_database).DbCmdExecProc(processid, procname, pars);			
		}
		public object DbCmdExecProc (long processid, string procname, ArrayList pars)
		{
			return ((IRemotingProcess)_database).DbCmdExecProc(processid, procname, pars);			
		}
		public int DbCmdClose(long processid)
		{
			return _database.DbCmdClose(processid);
		}
	}
}
