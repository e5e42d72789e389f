// Stand-in for the Intacct SDK query functions that RenmeRix Extensions.cs builds
// (ReadByQuery with its field list, ReadMore by result id, the paged QueryFunction).
using System.Collections.Generic;

namespace Intacct.SDK.Functions
{
    public interface IFunction { }
}

namespace Intacct.SDK.Functions.Common
{
    public class ReadByQuery : Functions.IFunction
    {
        /// <summary>Comma-separated field names in the first entry.</summary>
        public List<string> Fields { get; set; } = new List<string>();
    }

    public class ReadMore : Functions.IFunction
    {
        public string ResultId { get; set; }
    }
}

namespace Intacct.SDK.Functions.Common.NewQuery
{
    public class QueryFunction : Functions.IFunction
    {
        public int? Offset { get; set; }
        public int? PageSize { get; set; }
    }
}
