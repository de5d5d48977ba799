/*
 * Holds the values of a sign-in as public fields, each starting at its type's default. A few
 * read-only properties give other names for these fields, and time turns nowdate into a number.
 * ConnectionParameters pairs a server configuration with its name.
 */
using System;
using System.Collections.Generic;
using Common;
using Core;
using Data.Settings;

namespace Server.Rpc
{	
	public class SocialApplication
	{
		public long userId = default(long);
		public string auth = default(string);
		public string bundlePart = default(string);
		public TimeSpan gmtOffsetServer = default(TimeSpan);
		public TimeSpan gmtOffsetClient = default(TimeSpan);
		public Dictionary<string, object> overrideCfg = default(Dictionary<string, object>);
		public string abTestDictUri = default(string);
		public string abTestPrefix = default(string);
		public int sessionNumber = default(int);
		public int paidType = default(int);
		public string userCountry = default(string);
		public object regdate = default(object);
		/// <summary>
		/// nowdate is kept untyped and time reads it with Convert.ToInt64, so it may hold any
		/// number or numeric string; a null nowdate gives 0.
		/// </summary>
		public object nowdate = default(object);
		public bool subscriptionAvailable = default(bool);
		public bool survival_user = default(bool);
		public string partner = default(string);
		public string login_partner = default(string);
		public int dataRewrite = default(int);
		public string version = default(string);
		public long banExpireAt = default(long);
		public bool banIsPermanent = default(bool);
		public string banReason = default(string);
		public string activePath, noncestr, timestamp, userType, modelsInfo, layerNames, encryptKey;
		/// <summary>
		/// These three properties have no value of their own: each returns another field as it
		/// stands, so setting abTestPrefix, banReason or auth changes them.
		/// </summary>
		public string abTestPath { get { return abTestPrefix; } }
		public string userBanReason { get { return banReason; } }
		public string mac { get { return auth; } }
		/// <summary>
		/// The lobby's "now", in unix seconds.
		/// </summary>
		public long time { get { return nowdate == null ? 0 : Convert.ToInt64(nowdate); } }
	}

	public class ConnectionParameters
	{
		public PiratesServerSettings.Configuration configuration;
		public string configurationName;
	}
}
