// Stand-in for the management server that the web server's handlers talk to (it commands the
// backup clients and is not rebuilt here): it keeps plans, clients and subclients in memory for
// the life of the process. It only stores; the handlers do the work.
using AppMsg;
using CvEntitiesMsg;
using System.Collections.Concurrent;
using System.Threading;

namespace ManagementServerStub
{
    /// <summary>
    /// In-memory store of the management server.
    /// </summary>
    public static class ManagementServer
    {
        private static int lastPlanId;

        /// <summary>Plans by id.</summary>
        public static ConcurrentDictionary<int, PlanDetails> Plans { get; } = new ConcurrentDictionary<int, PlanDetails>();

        /// <summary>Clients by id, with the id of the plan each is on (0: none).</summary>
        public static ConcurrentDictionary<int, (ClientEntity client, int planId)> Clients { get; } = new ConcurrentDictionary<int, (ClientEntity, int)>();

        /// <summary>Subclients by id, with the id of the plan each is on (0: none).</summary>
        public static ConcurrentDictionary<int, (SubclientEntity subclient, int planId)> Subclients { get; } = new ConcurrentDictionary<int, (SubclientEntity, int)>();

        /// <summary>
        /// A new plan id.
        /// </summary>
        /// <returns>the id.</returns>
        public static int NewPlanId()
        {
            return Interlocked.Increment(ref lastPlanId);
        }
    }
}
