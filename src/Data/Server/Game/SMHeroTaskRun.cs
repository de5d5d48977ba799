/*
 * Builds hero_task_run with a task id and the team list; the list reference is kept, not copied.
 */
using System.Collections.Generic;

namespace Data.Server.Game
{
    public class SMHeroTaskRun : SMBase {
        public new const string CommandName = "hero_task_run";

        public string task_id;
        public List<string> team;

        public SMHeroTaskRun(string task_id, List<string> team): base(CommandName)
        {
            this.task_id = task_id;
            this.team = team;
        }
    }
}
