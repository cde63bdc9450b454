/*
 * Groups IP cores into clusters limited by a distance threshold (Dist) and a load budget (Load).
 * AddIPCORE admits a core only if no member has the same index and some member lies within Dist of
 * it. IsLoadBalanced and IsIslandFull are separate checks that AddIPCORE does not call. Merging
 * appends one cluster's list to another, and IPCOREComparer makes membership depend on index
 * alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TDMSLibrary2DSoC
{
    public class Cluster
    {
        #region attributes

        public List<IPCORE> IPCOREList
        {
            get; protected set;
        }
        public double Dist
        {
            get; protected set;
        }
        public double Load
        {
            get; protected set;
        }

        #endregion
        #region consctructors

        protected Cluster()
        {
            IPCOREList = new List<IPCORE>();
        }

        protected Cluster(double p_Dist, double p_Load) : this()
        {
            Dist = p_Dist;
            Load = p_Load;
        }

        protected Cluster(double p_Load) : this()
        {
            Load = p_Load;
        }

        public Cluster(double p_Dist, double p_Load, IPCORE p_Core) : this(p_Dist, p_Load)
        {
            IPCOREList.Add(p_Core);
        }

        public Cluster(double p_Load, IPCORE p_Core) : this(p_Load)
        {
            IPCOREList.Add(p_Core);
        }
        #endregion

        #region check
        public bool ContainsIPCORE(IPCORE p_Core)
        {
            bool l_IsInCluster = false;

            if (IPCOREList.Contains(p_Core, new IPCOREComparer()))
            {
                l_IsInCluster = true;
            }
            return l_IsInCluster;
        }
        #endregion

        #region modify IPCOREList
        public bool AddIPCORE(IPCORE p_Core)
        {
            bool l_Added = true;

            // A core that is already present is not added again, yet the method still returns
            // true, so true means the core is in the cluster afterwards.
            if (!ContainsIPCORE(p_Core))//if it is not conteined yet
            {

                if (IsCoreReachable(p_Core))//if it is reachable
                {
                    IPCOREList.Add(p_Core);//then add it
                }
                else
                {
                    //not added
                    l_Added = false;
                }
            }
            return l_Added;
        }

        public bool IsCoreReachable(IPCORE p_Core)
        {
            // A cluster with no members never finds a match, so it reports no core as reachable. A
            // cluster built without a distance keeps Dist at 0, so it accepts only cores at
            // distance 0 or less.
            if (IPCOREList.FindAll(x => x.Distance(p_Core) <= Dist).Count > 0)
            {
                return true;
            }
            return false;
        }

        public bool IsLoadBalanced(IPCORE p_Core)
        {
            //take the load of all the IPCOREs in the cluster
            double l_load_temp = 0.0;
            // Example: members with loads 3 and 4 and a candidate with load 2 give 9, which passes
            // when Load is 10.
            foreach (IPCORE l_temp_core in IPCOREList)
            {
                l_load_temp += l_temp_core.coreTestLoad.Load;
            }
            // + the load of the candidate IPCORE
            if (l_load_temp + p_Core.coreTestLoad.Load <= Load)
            {
                return true;
            }
            return false;
        }

        public bool IsIslandFull(IPCORE p_Core,int numberofcoresinisland)
        {
            // True means the candidate still fits. Example: 3 members with a limit of 4 gives 4 <=
            // 4, which is true.
            if (IPCOREList.Count + 1.0 <= numberofcoresinisland)
            {
                return true;
            }
            return false;
        }
        public bool IPCOREAnnexCluster(Cluster p_Cluster)
        {
            bool l_AnnexDone = true;

            // Nothing is checked for duplicates, so a core held by both clusters ends up listed
            // twice.
            IPCOREList.AddRange(p_Cluster.IPCOREList);

            return l_AnnexDone;
        }
        #endregion

        #region manage clusters
        public static Cluster IPCOREMergeClusters(Cluster p_C1, Cluster p_C2)
        {
            // p_C1 is changed in place and returned, and p_C2 keeps its own list.
            if (p_C2.IPCOREList.Count > 0)
            {
                p_C1.IPCOREAnnexCluster(p_C2);
            }
            return p_C1;
        }
        #endregion
    }
    public class IPCOREComparer : IEqualityComparer<IPCORE>
    {
        public bool Equals(IPCORE x, IPCORE y)
        {
            if (x.index == y.index)
            {
                return true;
            }

            return false;
        }

        public int GetHashCode(IPCORE obj)
        {
            // Every core gets the same hash, which stays consistent with the index-only Equals.
            return 0;
        }
    }
}
