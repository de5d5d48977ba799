/*
 * Loads the chat configuration once, at construction, from the "chat.json" object in simple disk
 * storage. If that read yields null, it falls back to a default ChatSettingParam. The nested
 * classes give the stored shape: a private-room limit, ban duration bounds, a required level, an
 * order limit and keyed service-message templates.
 */
using System.Collections.Generic;

public class ChatSettings 
{
	private const string FilePath = "chat.json";

	public ChatSettingParam chatSettings;
	public ChatSettings(ILog log, Platform.Storage.ISimpleDiskStorage simpleStorage)
	{
		var chatData = simpleStorage.readObject<ChatSettingParam>(FilePath);
		// When the stored file is absent or unreadable, the settings use the field defaults: zero
		// integers, an empty BanInfo and a null service_messages dictionary.
		chatSettings = chatData ?? new ChatSettingParam();
	}

	public class ChatSettingParam
	{
        public int limit_private_room;
        public BanInfo ban_time = new BanInfo();
        public int req_level;
        public int limit_order;
        public Dictionary<string, ServiceInfo> service_messages;

    }

    public class BanInfo
    {
        public int min;
        public int max;
    }

    public class ServiceInfo
    {
        public List<string> parameters = new List<string>();
        public List<string> l10n;
    }
}
