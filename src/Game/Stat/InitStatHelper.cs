using System;
using System.Collections.Generic;
using Game.Stat;
using UnityEngine;
using Platform.App;

namespace Game.Stat
{
    public static class InitStatHelper
    {
        public enum InitStep
        {
            run_step_client_start_up,
            run_step_client_meta,
            run_step_client_routed,
            run_step_client_gc_ping,
            run_step_client_gc_auth,
            run_step_client_ps_auth,
            run_step_client_application,
            run_step_client_validation,
            run_step_client_dicts,
            run_step_client_bundles,
            run_step_client_xinfo,
            run_step_client_xconnect,
            run_step_client_scene,
            run_step_client_partner_received,
            run_step_client_quit,
            run_step_client_ban,
            run_step_client_check,
            run_step_server_time
        }
        private static LazyInjection<IStat> _stat = new LazyInjection<IStat>();
        private static LazyInjection<IApplicationBehaviour> _applicationBehaviour = new LazyInjection<IApplicationBehaviour>();

        private static bool _sceneOpenedSended = false;
        private static InitStep _lastStep;
        private static float _initTime = 0.0f;
        private static string _uid = string.Empty;
        private static int _session_number = -1;
        private static string _device = string.Empty;
        private static string _env = string.Empty;
        private static object _regdate = null;
        private static string _os_version = string.Empty;
        private static string _partner = string.Empty;
        private static string _login_partner = string.Empty;
        private static string _version = string.Empty;
        private static bool _restart = false;
        private static string _realm = "unknown";

        public static bool sceneOpenedSended
        {
            get { return _sceneOpenedSended; }
            set
            {
                _sceneOpenedSended = value;
                if(value)
                {
                    _restart = true;
                }
            }
        }
        public static string realm
        {
            get { return _realm; }
            set { _realm =  value; }
        }
        
        public static void init()
        {
            sceneOpenedSended = false;
            _initTime = Time.time;
#if UNITY_EDITOR
            _env = "Editor";
#endif

#if UNITY_ANDROID
                _env = "Android";
#endif

            _device = "PC";
#if UNITY_IOS
                _device = "iPhone";
#endif

#if UNITY_ANDROID
                _device = UnityEngine.SystemInfo.deviceModel;
#endif
            _os_version = SystemInfo.operatingSystem;
            _applicationBehaviour.instance.onQuit += onApplicationQuit;
        }
        
        private static List<EventField> addFields()
        {
            List<EventField> fields = new List<EventField>()
            {
                new EventField("device/s", _device),
                new EventField("env/pd", _env),
                new EventField("timer/ui64", (int)Time.unscaledTime),
                new EventField("os_version/pd16", _os_version),
            };
            if (!string.IsNullOrEmpty(_uid)) fields.Add(new EventField("uid/s", _uid));
            if (_session_number > 0) fields.Add(new EventField("session_number/ui64", _session_number));
            if (_regdate != null) fields.Add(new EventField("regdate/ui64", _regdate));
            if (_restart) fields.Add(new EventField("restart/ui8", 1));
            if (!string.IsNullOrEmpty(_partner)) fields.Add(new EventField("partner/pd", _partner));
            if (!string.IsNullOrEmpty(_login_partner)) fields.Add(new EventField("login_partner/pd", _login_partner));
            if (!string.IsNullOrEmpty(_version)) fields.Add(new EventField("version/pd", _version));
            fields.Add(new EventField("is_vip/ui16", (Application.genuineCheckAvailable && Application.genuine) ? 1 : 0));
            fields.Add(new EventField("realm/pd", realm));
            return fields;
        }


        public static void addAdditionalFields(string uid, int session_number, object regdate, string partner, string login_partner, string version)
        {
            _uid = uid;
            _session_number = session_number;
            _regdate = regdate;
            _partner = partner;
            _login_partner = login_partner;
            _version = version;
        }

        public static void sendEvent(InitStep step, params object[] additionalFields)
        {
            _lastStep = step;
            StatEvent statEvent = new StatEvent(step.ToString().Replace('_', '.'), new List<EventField>(addFields()));
            for (int i = 0; i < additionalFields.Length; i += 2)
            {
                if (i % 2 == 0 && i + 1 <= additionalFields.Length)
                {
                    statEvent.customFields.Add(new EventField((string)additionalFields[i], additionalFields[i + 1]));
                }
            }
            _stat.instance.sendEvent(statEvent);
        }

        private static void onApplicationQuit()
        {
            sendEvent(InitStep.run_step_client_quit, "step/pd", _lastStep.ToString());
        }
    }
}
