/*
 * Stores when a quest starts. questType selects the kind of schedule, and dateTimeFields says
 * which of the date, time, day and type inputs the editor draws for it. The copy constructor
 * duplicates every field.
 */
using System.Collections.Generic;

namespace GraphEditor
{
    public class QuestStartDateTime
    {
        public enum QuestType
        {
            Timed,      // старт по таймеру
            Everyday,   // ежедневно в указанное время
            Weekly,     // индекс дня недели и время старта
            Monthly
        }

        public class DateTimeMeta
        {
            public bool drawDate;
            public bool drawTime;
            public bool drawDay;
            public bool drawDailyTypes;
            public bool drawMonthlyTypes;
        }

        /// <summary>
        /// Every QuestType member has an entry here, so a lookup by questType always finds one;
        /// flags that an entry does not set stay false.
        /// </summary>
        public static readonly Dictionary<QuestType, DateTimeMeta> dateTimeFields = new Dictionary<QuestType, DateTimeMeta>
        {
            { QuestType.Timed, new DateTimeMeta { drawDate = true, drawTime = true } },
            { QuestType.Everyday, new DateTimeMeta { drawTime = true } },
            { QuestType.Weekly, new DateTimeMeta { drawDailyTypes = true, drawTime = true } },
            { QuestType.Monthly, new DateTimeMeta { drawMonthlyTypes = true, drawDay = true, drawTime = true } },
        };

        public QuestType questType;

        public string dailyType;
        public string monthlyType;
        public string date;
        /// <summary>
        /// Only the Monthly entry enables drawDay, so this field is drawn only for monthly starts.
        /// </summary>
        public int day;
        public string time;

        public QuestStartDateTime()
        {

        }

        public QuestStartDateTime(QuestStartDateTime questDateTime)
        {
            questType = questDateTime.questType;
            dailyType = questDateTime.dailyType;
            monthlyType = questDateTime.monthlyType;
            date = questDateTime.date;
            day = questDateTime.day;
            time = questDateTime.time;
        }
    }
}
