/*
 * The library's single shared instance and the "[server].[database]" name the database picker
 * publishes for other code.
 */
namespace RenmeRix
{
    public sealed class Initialize
    {
        public static Initialize Instance { get; } = new Initialize();

        /// <summary>Database name passed to other code, e.g. "[SQL01].[Co1]".</summary>
        public static string PassedDbName { get; set; }

        private Initialize() { }
    }
}
