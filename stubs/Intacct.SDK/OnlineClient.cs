// Stand-in for the Intacct SDK OnlineClient and its responses, as RenmeRix Extensions.cs reads
// them. It answers every query from the records handed to its constructor, one page at a time:
// a ReadByQuery gets the first page and a result id that ReadMore continues from; a
// QueryFunction gets the page at its Offset.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Intacct.SDK.Functions;
using Intacct.SDK.Functions.Common;
using Intacct.SDK.Functions.Common.NewQuery;
using Intacct.SDK.Xml;
using Intacct.SDK.Xml.Response;

namespace Intacct.SDK
{
    public class OnlineClient
    {
        private readonly List<XElement> records;
        private readonly int pageSize;
        private readonly Dictionary<string, int> nextOffsets = new Dictionary<string, int>();

        /// <summary>
        /// Unlike the SDK's client, which is built from a ClientConfig and sends each function to
        /// the Intacct web service, this one answers every function from the records given here.
        /// </summary>
        public OnlineClient(IEnumerable<XElement> records, int pageSize = 100)
        {
            this.records = records.ToList();
            this.pageSize = pageSize;
        }

        public Task<OnlineResponse> Execute(IFunction function)
            => Task.FromResult(new OnlineResponse { Results = new List<Result> { Answer(function) } });

        public Task<OnlineResponse> ExecuteBatch(List<IFunction> functions)
            => Task.FromResult(new OnlineResponse { Results = functions.Select(Answer).ToList() });

        private Result Answer(IFunction function)
        {
            int offset = 0, size = pageSize;
            if (function is ReadMore more)
            {
                if (more.ResultId == null || !nextOffsets.TryGetValue(more.ResultId, out offset))
                    throw new InvalidOperationException("Unknown result id [" + more.ResultId + "]");
                nextOffsets.Remove(more.ResultId);
            }
            else if (function is QueryFunction query)
            {
                offset = query.Offset ?? 0;
                size = query.PageSize ?? pageSize;
            }
            // A ReadByQuery's Fields are not consulted, so each record comes back whole. Intacct
            // returns only the requested fields.
            List<XElement> page = records.Skip(offset).Take(size).ToList();
            int remaining = Math.Max(0, records.Count - offset - page.Count);
            string resultId = null;
            if (remaining > 0 && !(function is QueryFunction))
            {
                resultId = Guid.NewGuid().ToString("N");
                nextOffsets[resultId] = offset + page.Count;
            }
            return new Result { Data = page, Count = page.Count, NumRemaining = remaining, ResultId = resultId };
        }
    }
}

namespace Intacct.SDK.Xml
{
    public class OnlineResponse
    {
        public List<Result> Results { get; set; } = new List<Result>();
    }
}

namespace Intacct.SDK.Xml.Response
{
    public class Result
    {
        public List<XElement> Data { get; set; } = new List<XElement>();
        public int Count { get; set; }
        public int NumRemaining { get; set; }
        public string ResultId { get; set; }
    }
}
