/*
 * Adapts the shared Database base so that a database is reached through RemotingClient.Instance
 * instead of a local ADO.NET connection. The constructor builds the connection string and keeps
 * the server, name and credentials in base fields. Query, execute, procedure, report and DbCmd
 * overrides forward these, with the stored type and connection string, to the client. The local
 * connection and command hooks throw NotSupportedException, so base-class paths that rely on them
 * fail here.
 */
using System;
using System.Collections;
using System.Data ;
using System.Data.Common ;
using System.Data.OleDb ;
using System.IO;

using Ixrivan;
using Ixrivan.DB ;

namespace Ixrivan.Remoting {
	public class RemotingDatabase : Ixrivan.DB.Database {
		private string _connectstring;
		private string _dbtype;
		
		/// <summary>
		/// connectionStr is a format pattern: {0} is server, {1} userid, {2} password and {3}
		/// dbname. For example, "Server={0};Database={3};User={1};Pwd={2}" with "s1", "d", "u" and
		/// "p" gives "Server=s1;Database=d;User=u;Pwd=p".
		/// </summary>
		public RemotingDatabase(string dbtype, string connectionStr, string server, string dbname, string userid, string password) {
			_dbtype =dbtype;
			_connectstring =string.Format(connectionStr,server,userid,password,dbname);
			// Kept separately because QueryCReport sends these raw values as well as the formatted
			// string.
			_dbServer=server;
			_dbName=dbname;
			_userId=userid;
			_pwd=password;
		}
		/// <summary>
		/// "SQL" maps to SQL Server and "ORA" to Oracle. Any other value, including null or
		/// lowercase "sql", falls through to Db2.
		/// </summary>
		public override DatabaseType GetDatabaseType(){
			if(_dbtype=="SQL")return Ixrivan.DB.DatabaseType.SqlServer ;
			if(_dbtype=="ORA")return Ixrivan.DB.DatabaseType.Oracle ;
			return Ixrivan.DB.DatabaseType.Db2 ;
		}
		/// <summary>
		/// Uses the same three-way mapping as GetDatabaseType, so the two must change together.
		/// </summary>
		public override IKTypeFactory GetTypeFactory()		{
			if(_dbtype=="SQL")return Ixrivan.KType.SqlTypeFactory.GetTypeFactory();
			if(_dbtype=="ORA")return Ixrivan.KType.OracleTypeFactory.GetTypeFactory();
			return Ixrivan.KType.Db2TypeFactory.GetTypeFactory();
		}
		/// <summary>
		/// No local connection exists in this class, so every ADO.NET factory hook below throws.
		/// </summary>
		protected override DbConnection GetConnection() {
			throw new System.NotSupportedException();
		}

		protected override DbDataAdapter CreateDataAdapter() {
			throw new System.NotSupportedException();
		}

		protected override DbCommand CreateCommand(string commandText, DbConnection connection) {
			throw new System.NotSupportedException();
		}

		protected override DbParameter CreateParameter(int index, object value) {
			throw new System.NotSupportedException();
		}
		
		protected override void DeriveParameters(DbCommand cmd) {
			throw new System.NotSupportedException();
		}

		protected override void SetParameter(DbParameter parameter, object value) {
			throw new System.NotSupportedException();
		}
		public override bool TableExists(string tableName){
			return RemotingClient.Instance .TableExists (_dbtype, _connectstring ,tableName);
		}
		public override bool ColumnExists (string tableName, string colName){
			return RemotingClient.Instance .ColumnExists (_dbtype, _connectstring , tableName, colName);
		}			
		public override DataTable QueryTable (string sqlText, ArrayList pars)
		{
			return RemotingClient.Instance .QueryTable (_dbtype, _connectstring ,sqlText, pars);
		}
		public override DataView Query (string sqlText, ArrayList pars){
			return RemotingClient.Instance .Query (_dbtype, _connectstring , sqlText, pars);
		}
		public override DataView QuerySp (string sqlText, Hashtable pars)
		{
			return RemotingClient.Instance .QuerySp (_dbtype, _connectstring ,sqlText, pars);
		}			
		public override object QueryScalar (string sqlText, ArrayList param)
		{
			return RemotingClient.Instance .QueryScalar (_dbtype, _connectstring ,sqlText, param);
		}
		public override int Execute(string sqlText, ArrayList pars)
		{
			return RemotingClient.Instance .Execute (_dbtype, _connectstring ,sqlText, pars);
		}
		/// <summary>
		/// seqName is not forwarded. The client call takes only the SQL and parameters.
		/// </summary>
		public override int ExecuteReturnID(string str,string seqName, ArrayList paras)
		{
			return RemotingClient.Instance .ExecuteReturnID (_dbtype, _connectstring , str, paras);	
		}
		public override object ExecProc (string procname, Hashtable pars)
		{
			return RemotingClient.Instance .ExecProc (_dbtype, _connectstring ,procname, pars);			
		}
		public override object ExecProc (string procname, ArrayList pars)
		{
			return RemotingClient.Instance .ExecProc (_dbtype, _connectstring ,procname, pars);			
		}		
		public override MemoryStream QueryCReport(int report, Hashtable pars)
		{
			return RemotingClient.Instance.QueryCReport(_dbtype, _connectstring ,_dbServer,_dbName,_userId,_pwd,report, pars);
		}
		public override int GetIdentity(string name)
		{
			return 0;
		}
		public override string GetSpBody(string spName)
		{
			return "";
		}
		public override void UpdateSpBody(string spName,string body)
		{
		}
		public override string GetDDL(string table, string column)
		{
			return "";
		}
		/// <summary>
		/// Static because it needs no connection details. It goes straight through the shared
		/// client.
		/// </summary>
		public static string AuthenticateLDAP (string account, string password ,string defdomain)
		{
			return RemotingClient.Instance .AuthenticateLDAP(account, password ,defdomain);
		}
		/// <summary>
		/// Opens a session with this instance's type and connection string. The DbCmd methods below
		/// then pass only the returned id.
		/// </summary>
		public override long DbCmdStart()
		{
			return RemotingClient.Instance .DbCmdStart (_dbtype, _connectstring );
		}
		public override object DbCmdQueryScalar(long processid,string sqlText, ArrayList param)
		{
			return RemotingClient.Instance .DbCmdQueryScalar (processid,sqlText, param);			
		}
		public override DataView DbCmdQuery(long processid,string sqlText, ArrayList pars)
		{
			return RemotingClient.Instance .DbCmdQuery (processid,sqlText, pars);			
		}
		public override int DbCmdExecute(long processid,string sqlText, ArrayList pars)
		{
			return RemotingClient.Instance .DbCmdExecute (processid,sqlText, pars);			
		}
		public override object DbCmdExecProc (long processid, string procname, ArrayList pars)
		{		
			return RemotingClient.Instance .DbCmdExecProc (processid, procname, pars);			
		}
		public override object DbCmdExecProc (long processid, string procname, Hashtable pars)
		{		
			return RemotingClient.Instance .DbCmdExecProc (processid, procname, pars);			
		}
		
		public override int DbCmdClose(long processid)
		{
			return RemotingClient.Instance .DbCmdClose (processid);			
		}
	}
}
