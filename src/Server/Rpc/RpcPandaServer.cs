/*
 * Performs the client's HTTP calls to the lobby server: social authentication and push-token
 * registration. socialAuthentication builds a form of device, platform and optional social-login
 * fields. It signs the first two of them with calculateSignature, posts the form to the lobby
 * server's social/application path, and turns the JSON reply into a SocialApplication passed to
 * onDone. registerPushToken sends a GET to the backend game path and only checks that a reply was
 * parsed. Both take the lobby URL from the settings' server configuration and create a fresh JSON
 * HTTP client per call. Both map transport failures through httpError, so onError receives the
 * numeric code as a string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common;
using Data.Server;
using Data.Settings;
using Platform;
using Platform.Storage;
using Server.Auxiliary;
using Core;

namespace Server.Rpc
{
	public class RpcPandaServer : IRpcPandaServer
	{
		private const string LogTag = "RpcPandaServer";
		
		/// <summary>
		/// Key appended to the sorted parameter payload before hashing, producing the sig field of
		/// socialAuthentication.
		/// </summary>
		private const string Signature = "SIGNATURE_KEY_PLACEHOLDER";
		private const string UrlSocialApplication = "social/application";
		private const string UrlFrontServerRequest = "mcore/server/backend/Game";
		private const string UrlGetBundlePart = "get_bundle_part";

		/// <summary>
		/// Format used by httpError: the error code alone, so a code of 500 reaches onError as
		/// "500".
		/// </summary>
		private const string HttpError = "{0}";

		private readonly ILog _log;
		private readonly ISmartFactory<IJsonHttpClient> _httpClientFactory;
		private readonly IPlatformStuff _platform;
		private readonly IGameSettings _gameSettings;
		private readonly ISettings _settings;

		/// <summary>
		/// Instance-wide flag that allows exactly one automatic resend of socialAuthentication
		/// after an unparsed reply; it is reset on success and after the second failure.
		/// </summary>
		private bool _retry = false;

		private readonly string[] ConfigurationRequiredFields =
		{
			"lobbyServer", "resourceRevisions","resourceChecksums"
		};

		public RpcPandaServer(ILog log, ISmartFactory<IJsonHttpClient> httpClientFactory, IPlatformStuff platform, IGameSettings gameSettings, ISettings settings)
        {
			_log = log;
			_httpClientFactory = httpClientFactory;
			_platform = platform;
			_gameSettings = gameSettings;
			_settings = settings;
        }

        public void socialAuthentication(PandaRegistrationContext data, Action<SocialApplication> onDone, Action<string> onError)
        {
			var parameters = new Dictionary<string, string>
			{
				{"md_id", data.id },
			    {"md_name", string.Empty}
			};

        	// The signature is computed at this point, so it covers only md_id and md_name; every
        	// parameter added below is sent unsigned.
        	parameters.Add("sig", calculateSignature(parameters, Signature));
	        parameters.Add("device", _platform.getDeviceId());
	        parameters.Add("locale", _platform.getCurrentLocale());
	        parameters.Add("env", data.environment);
			parameters.Add("device_id_saved", "1");

			// A push token is sent only when present and not the literal "error" in any letter
			// case.
			if (!string.IsNullOrEmpty(data.pushToken) && data.pushToken.ToLower() != "error")
			{
				parameters.Add("push_token", data.pushToken);
			}
			
		    string partner = string.IsNullOrEmpty(data.partner) ? "unknown" : data.partner;
		    parameters.Add("partner", partner);

			if (!string.IsNullOrEmpty(data.deviceModel))
			{
                parameters.Add("device_model", data.deviceModel);
			}

			// Game Center and Play Services fields share socialId and socialNickname, so if both
			// tokens are set the same id is sent under both gc_id and google_id.
			if (!string.IsNullOrEmpty(data.gameCenterAuthToken))
			{
				parameters.Add("gc_id", data.socialId);
				parameters.Add("gc_token", data.gameCenterAuthToken);
				parameters.Add("gc_nickname", data.socialNickname ?? string.Empty);
			}

			if (!string.IsNullOrEmpty(data.playServicesAuthToken))
			{
				parameters.Add("google_id", data.socialId);
				parameters.Add("google_name", data.socialNickname ?? string.Empty);
				parameters.Add("google_token", data.playServicesAuthToken);
			}

			if (!string.IsNullOrEmpty(data.clientUTC0Offset))
			{
                parameters.Add("client_time_offset", data.clientUTC0Offset);
			}

			if (!string.IsNullOrEmpty(data.appsFlyerId))
			{
                parameters.Add("appsflyer_id", data.appsFlyerId);
			}
			if (!string.IsNullOrEmpty(data.version))
			{
                parameters.Add("version", data.version);
			}
        	var urlApp = FileUtility.appendToPath(_settings.serverConfiguration.lobbyServer, UrlSocialApplication);

        	_log.LogFormat(LogTag, "Social authentication: {0}", urlApp);

            var httpClient = _httpClientFactory.create() as IJsonHttpClient;
			httpClient.post(urlApp, parameters,
				onHttpReply: parsedJson =>
				{
					// A null result means the body did not parse as JSON; the whole request is
					// re-sent once with the same arguments and callbacks, and a second null ends
					// in onError("bad_answer").
					if (parsedJson == null)
					{
						if (!_retry)
						{
							_retry = true;
							socialAuthentication(data, onDone, onError);
						}
						else
						{
							_retry = false;
							onError("bad_answer");
						}
						return;
					}
					_retry = false;
					// These fields are read without checks: long.Parse and int.Parse run on
					// ToString of social.user.id and user.data_rewrite, so a missing or
					// non-numeric value throws inside the reply handler instead of reaching
					// onError.
					var application = new SocialApplication
					{
						auth = parsedJson.firstByPath<string>("social.AUTH"),
						userId = long.Parse(parsedJson.firstByPath<object>("social.user.id").ToString()),
						bundlePart = parsedJson.firstByPath<string>("social.user.bundle_part"),
						gmtOffsetServer =  parseOffset(parsedJson, "gmt_offset_server"),
						gmtOffsetClient =  parseOffset(parsedJson, "gmt_offset_client"),
						overrideCfg = parsedJson.firstByPath<Dictionary<string, object>>("social.user.overrideCfg"),
						abTestDictUri = parsedJson.firstByPath<string>("ab_test.dict_uri"),
						abTestPrefix = parsedJson.firstByPath<string>("ab_test.prefix"),
						dataRewrite = int.Parse(parsedJson.firstByPath<object>("user.data_rewrite").ToString()),
					};
					// Remote game settings are replaced by a fresh instance on every successful
					// reply, before any optional field is read.
					_gameSettings.remote = new GameSettingsRemote();

					if (parsedJson.firstByPath("session_number") != null )
					{
						// The direct (int) casts here and below assume the JSON layer yields boxed
						// int values; a boxed value of another numeric type would throw an
						// InvalidCastException.
						application.sessionNumber = (int)parsedJson.firstByPath("session_number");
					}

					if (parsedJson.firstByPath("user.country") != null )
					{
						application.userCountry = parsedJson.firstByPath("user.country") as string;
					}

					if (parsedJson.firstByPath("social.device.regdate") != null )
					{
						application.regdate = parsedJson.firstByPath("social.device.regdate");
					}

					if (parsedJson.firstByPath("now") != null )
					{
						application.nowdate = parsedJson.firstByPath("now");
					}

					if (parsedJson.firstByPath("social.user.partner") != null )
					{
						application.partner = parsedJson.firstByPath("social.user.partner") as string;
					}

					if (parsedJson.firstByPath("social.user.login_partner") != null )
					{
						application.login_partner = parsedJson.firstByPath("social.user.login_partner") as string;
					}

					if (parsedJson.firstByPath("client_version") != null )
					{
						application.version = parsedJson.firstByPath("client_version") as string;
					}
					
					if (parsedJson.firstByPath("subscription_available") != null )
					{
						// Unlike session_number, a value that cannot be unboxed as int is treated
						// as false rather than throwing; only exactly 1 gives true.
						try
						{
							application.subscriptionAvailable = (int)parsedJson.firstByPath("subscription_available") == 1;
						}
						catch
						{
							application.subscriptionAvailable = false;
						}
					}

					if (parsedJson.firstByPath("survival_user") != null)
					{
						try
						{
							application.survival_user = (int)parsedJson.firstByPath("survival_user") == 1;
						}
						catch
						{
							application.survival_user = false;
						}
					}
					if (parsedJson.firstByPath("paid_type") != null )
					{
						var paidType = parsedJson.firstByPath("paid_type");
						// paid_type may arrive as a number or as its string form, e.g. "2" parses
						// to 2.
						if (paidType is int)
						{
							application.paidType = (int)paidType;
						}
						else
						{
							application.paidType = int.Parse( paidType as string ); 
						}
					}
					
					if ( parsedJson.firstByPath("ban.expired_at") != null )
					{
						var banStar = parsedJson.firstByPath("ban.expired_at");
						// Ban expiry is taken only when it arrives as an int; any other type is
						// ignored and leaves the default.
						if ( banStar is int )
						{
							application.banExpireAt = (int)banStar;
						}
					}

					if ( parsedJson.firstByPath("ban.is_permanent") != null )
					{
						var banPerm = parsedJson.firstByPath("ban.is_permanent");
						if ( banPerm is int )
						{
							// Any non-zero value, not only 1, marks the ban permanent.
							application.banIsPermanent = (int)banPerm != 0;
						}
					}
					
					if ( parsedJson.firstByPath("ban.reason") != null )
					{
						application.banReason = parsedJson.firstByPath("ban.reason") as string ;
					}

					onDone(application);
				},
            onError: httpError(onError));
        }

		/// <summary>
		/// Reads a top-level field holding a whole number of seconds, e.g. "10800" or 10800 becomes
		/// a three-hour TimeSpan; a missing or unparsable value is logged and yields TimeSpan.Zero.
		/// </summary>
		private TimeSpan parseOffset(Dictionary<string, object> parsedJson, string fieldName)
		{
            object value;
            int iValue;
		    if (parsedJson.tryGetValue(fieldName, out value) && int.TryParse(value.ToString(), out iValue))
		    {
                return TimeSpan.FromSeconds(iValue);
		    }
            _log.LogErrorFormat(LogTag, "failed to parse '{0}' field", fieldName);
		    return new TimeSpan();
		}

		/// <summary>
		/// Registers a push token for the given auth session; the reply's content is ignored, and
		/// only an unparsed (null) reply is reported, as "parse_error".
		/// </summary>
		public void registerPushToken(string auth, string token, Action onDone, Action<string> onError)
		{
			var parameters = new Dictionary<string, string>
			{
				{"auth", auth},
				{"device", _platform.getDeviceId()},
				{"token", token}
			};

			var urlApp = FileUtility.appendToPath(_settings.serverConfiguration.lobbyServer, UrlFrontServerRequest);
			var httpClient = _httpClientFactory.create() as IJsonHttpClient;

			httpClient.get(urlApp, parameters,
				onHttpReply: parsedJson =>
			{
				var settingsJson = parsedJson;
				if (settingsJson == null)
				{
					onError("parse_error");
					return;
				}

				onDone();
			},
			onError: httpError(onError));
		}

		/// <summary>
		/// Entries are sorted by key with String.Compare, joined as key=value with no separators,
		/// and ckey is appended before hashing with Utils.MD5. Example: md_id=42 and an empty
		/// md_name give "md_id=42md_name=" followed by ckey.
		/// </summary>
		public string calculateSignature(IDictionary<string, string> parameters, string ckey)
		{
			var items = parameters.ToArray();
			Array.Sort(items, (x,y) => String.Compare(x.Key, y.Key));

			string payload = string.Empty;
			foreach (var item in items)
			{
				payload += item.Key + "=" + item.Value;
			}

			var source = payload + ckey;
			return Utils.MD5(source);
		}

		/// <summary>
		/// Adapts the HTTP client's integer error callback to the string callback that callers pass
		/// in.
		/// </summary>
		private static Action<int> httpError(Action<string> onError)
		{
			return errorCode => onError(string.Format(HttpError, errorCode));
		}
	}
}
