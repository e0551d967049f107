using System.Threading.Tasks;

namespace VelbeVik.Services.DbInitializer
{
    /// <summary>
    /// Pairs a database version and name with an optional cold Task that runs when Apply is called.
    /// </summary>
    public class Migration
    {            
        public Migration(int dbVersion, string name)
        {
            DbVersion = dbVersion;
            Name = name;
        }

        public Migration(int dbVersion, string name, Task action) : this(dbVersion, name)
        {
            Action = action;
        }

        public int DbVersion { get; }

        public string Name { get; }

        /// <summary>
        /// Must be an unstarted Task. Start throws on a Task that is already running, and that
        /// exception propagates to the caller of Apply.
        /// </summary>
        public Task Action { private get; set; }

        /// <summary>
        /// A null Action does nothing. Exceptions from starting or awaiting the Task propagate to the caller.
        /// </summary>
        public async Task Apply()
        {
            if (Action == null)
            {
                return;
            }

            Action.Start();
            await Action;
        }
    }
}
