/*
 * Authenticates web users through the remote LDAP call and turns the reply into a numeric user id.
 * DefaultDomain should be set first, or null is sent as the domain.
 */
using System;
using System.Web;
using Ixrivan;
using Ixrivan.DB;
using Ixrivan.Authenticate;
using Ixrivan.Remoting;
using Ixrivan.Security;

namespace Ixrivan.Remoting
{
	/// <summary>
	/// 支持 AD 帐号的 Authenticator
	/// </summary>
	public class RemotionADAuthenticator:Authenticator
	{
		private string _defaultDomain;
		public string DefaultDomain{set{_defaultDomain=value;}	}
		public RemotionADAuthenticator(string appString):base(appString)
		{
			_changePWD=false;
			_appString=appString;
		}		

		protected override int AuthenticateAccount(HttpContext ctx, Database db)
		{
			string r=RemotingDatabase.AuthenticateLDAP(this.UserContext.UserAccount,ctx.Request["pwd"],_defaultDomain);
			
			// The text before the first colon is the id, so "42:x" gives 42. A reply without a
			// colon makes Substring throw.
			int tmp=r.IndexOf(":");
			int userid=Convert.ToInt32(r.Substring(0,tmp));
			return userid;
		}
	}
}
