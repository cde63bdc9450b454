/*
* IP2DSoC : Intellectual Propriety to reconfigurable Design on SoC
* This class describe all elements for the core placement on different voltage islands. Some data for IP (eg. time) are modified according to the area size factor.
*/

using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using RTree;
using System.Diagnostics;
using OxyPlot;
using OxyPlot.Series;

namespace TDMSLibrary2DSoC
{
    /// <summary>
    /// Holds the SoC-wide state: its list of cores, several per-island lists, and voltage,
    /// power-limit, ATE and bus settings. The per-island lists are separate List objects and
    /// nothing here keeps them the same length. Code that reads them by a shared island index must
    /// fill each of them in step.
    /// </summary>
    public class IP2DSoC
    {
        /// <summary>
        /// Backing list for AllCores. The setter stores the caller's reference, so a list assigned
        /// through AllCores is shared with the caller rather than copied.
        /// </summary>
        List<IPCORE> allcores = new List<IPCORE>();

        public List<IPCORE> AllCores
        {
            get { return allcores; }
            set { allcores = value; }
        }

        /// <summary>
        /// ProcessStartInfo is the System.Diagnostics description of an external process to launch.
        /// Here it is only stored, and clear() replaces it with a fresh one.
        /// </summary>
        ProcessStartInfo startinfo = new ProcessStartInfo();

        public ProcessStartInfo StartInfo
        {
            get { return startinfo; }
            set { startinfo = value; }
        }

        List<int> numIsland = new List<int>();

        public List<int> NumIsland
        {
            get { return numIsland; }
            set { numIsland = value; }
        }

        List<List<int>> corenumberperIsland = new List<List<int>>();
        public List<List<int>> CoreNumberPerIsland
        {
            get { return corenumberperIsland; }
            set { corenumberperIsland = value; }
        }

        List<List<string>> corenameperIsland = new List<List<string>>();
        public List<List<string>> CoreNamePerIsland
        {
            get { return corenameperIsland; }
            set { corenameperIsland = value; }
        }

        List<int> numbusofIsland = new List<int>();
        public List<int> NumBusOfIsland
        {
            get { return numbusofIsland; }
            set { numbusofIsland = value; }
        }

        SoCVoltageLevels voltageLevels = new SoCVoltageLevels();
        public SoCVoltageLevels VoltageLevels
        {
            get { return voltageLevels; }
            set { voltageLevels = value; }
        }

        SoCPowerLimit powerLimit = new SoCPowerLimit();
        public SoCPowerLimit PowerLimit
        {
            get { return powerLimit; }
            set { powerLimit = value; }
        }

        List<List<int>> voltagesperisland = new List<List<int>>();
        public List<List<int>> VoltagesPerIsland
        {
            get { return voltagesperisland; }
            set { voltagesperisland = value; }
        }

        List<float> surfaceperisland = new List<float>();
        public List<float> SurfacePerIsland
        {
            get { return surfaceperisland; }
            set { surfaceperisland = value; }
        }

        ATEF atef = new ATEF();
        public ATEF ATE_F
        {
            get { return atef; }
            set { atef = value; }
        }

        /// <summary>
        /// NumBusLines and NumBusOfSoC are set to 1 by the constructor rather than left at the int
        /// default of 0.
        /// </summary>
        int numbuslines;
        public int NumBusLines
        {
            get { return numbuslines; }
            set { numbuslines = value; }
        }
        int numbusofsoc;
        public int NumBusOfSoC
        {
            get { return numbusofsoc; }
            set { numbusofsoc = value; }
        }

        string socname;
        public string SOCNAME
        {
            get { return socname; }
            set { socname = value; }
        }

        /// <summary>
        /// coremessage has no initializer, so it is null until the constructor assigns a new list.
        /// </summary>
        List<String> coremessage;
        public List<String> COREMESSAGE
        {
            get { return coremessage; }
            set { coremessage = value; }
        }

        /// <summary>
        /// hotspot and box have no initializer and neither the constructor nor clear() assigns
        /// them, so HOTSPOT and BOX return null until set from outside.
        /// </summary>
        hotspotConf2D hotspot;
        public hotspotConf2D HOTSPOT
        {
            get { return hotspot; }
            set { hotspot = value; }
        }

        IP2DSoCBox box;
        public IP2DSoCBox BOX
        {
            get { return box; }
            set { box = value; }
        }

        /// <summary>
        /// The field initializers already create these objects, and the constructor assigns new
        /// ones again through the setters. A new instance therefore starts with empty lists,
        /// default settings objects, one bus line, one SoC bus, an empty name and an empty message
        /// list.
        /// </summary>
        public IP2DSoC()
        {
            AllCores = new List<IPCORE>();
            StartInfo = new ProcessStartInfo();
            NumIsland = new List<int>();
            CoreNumberPerIsland = new List<List<int>>();
            CoreNamePerIsland = new List<List<string>>();
            NumBusOfIsland = new List<int>();
            VoltageLevels = new SoCVoltageLevels();
            PowerLimit = new SoCPowerLimit();
            VoltagesPerIsland = new List<List<int>>();
            SurfacePerIsland = new List<float>();
            ATE_F = new ATEF();
            NumBusLines = 1;
            NumBusOfSoC = 1;
            SOCNAME = "";
            COREMESSAGE = new List<String>();
        }

        /// <summary>
        /// Resets the instance for reuse. The lists are emptied in place with Clear, so any caller
        /// still holding one of those lists sees it empty afterwards. StartInfo, VoltageLevels,
        /// PowerLimit, ATE_F and COREMESSAGE are replaced by new objects instead, so references
        /// taken before the call keep their old contents.
        /// </summary>
        public void clear()
        {
            AllCores.Clear();
            StartInfo = new ProcessStartInfo();
            NumIsland.Clear();
            CoreNumberPerIsland.Clear();
            CoreNamePerIsland.Clear();
            NumBusOfIsland.Clear();
            VoltageLevels = new SoCVoltageLevels();
            PowerLimit = new SoCPowerLimit();
            VoltagesPerIsland.Clear();
            SurfacePerIsland.Clear();
            ATE_F = new ATEF();
            NumBusOfSoC = 1;
            SOCNAME = "";
            COREMESSAGE = new List<String>();
        }
    }

    /// <summary>
    /// Pairs a numeric value F with a unit string.
    /// </summary>
    public class ATEF
    {
        public double F;
        public string Unit;

        public ATEF(double f, string u)
        {
            F = f;
            Unit = u;
        }

        /// <summary>
        /// With no arguments, F is 400 and Unit is empty.
        /// </summary>
        public ATEF()
        {
            F = 400;
            Unit = "";
        }
    }

    /// <summary>
    /// SoC voltage levels as an array plus a unit. The constructor stores the given array by
    /// reference, so later changes to it by the caller show up here.
    /// </summary>
    public class SoCVoltageLevels
    {
        public float[] V_LEVEL;
        public string Unit;

        public SoCVoltageLevels(float[] v, string u)
        {
            V_LEVEL = v;
            Unit = u;
        }
        /// <summary>
        /// The default holds a single level of 0, because a new float array is zero-filled.
        /// </summary>
        public SoCVoltageLevels()
        {
            V_LEVEL = new float[1];
            Unit ="";
        }
    }

    /// <summary>
    /// Same array-plus-unit shape as SoCVoltageLevels; the default is a one-element zero array with
    /// an empty unit.
    /// </summary>
    public class SoCFQLevels
    {
        public float[] SoCTDMFQ;
        public string Unit;

        public SoCFQLevels(float[] fq, string u)
        {
            SoCTDMFQ = fq;
            Unit = u;
        }
        public SoCFQLevels()
        {
            SoCTDMFQ = new float[1];
            Unit = "";
        }
    }
    /// <summary>
    /// Two-dimensional table with a unit; the default is a 1 by 1 zero table.
    /// </summary>
    public class SoCFMAXLevels
    {
        public float[,] F;
        public string Unit;

        public SoCFMAXLevels(float[,] fmax, string u)
        {
            F = fmax;
            Unit = u;
        }
        public SoCFMAXLevels()
        {
            F = new float[1,1];
            Unit = "";
        }
    }

    /// <summary>
    /// Three-dimensional table with a unit; the default is a 1 by 1 by 1 zero table, so index [0,
    /// 0, 0] is always valid on a default instance.
    /// </summary>
    public class SoCTestTime
    {
        public float[,,] T;
        public string Unit;

        public SoCTestTime(float[,,] t, string u)
        {
            T = t;
            Unit = u;
        }
        public SoCTestTime()
        {
            T = new float[1,1,1];
            Unit = "";
        }
    }

    /// <summary>
    /// Same three-dimensional shape and default as SoCTestTime.
    /// </summary>
    public class SoCPower
    {
        public float[,,] P;
        public string Unit;

        public SoCPower(float[,,] p, string u)
        {
            P = p;
            Unit = u;
        }
        public SoCPower()
        {
            P = new float[1,1,1];
            Unit = "";
        }
    }

    /// <summary>
    /// Same three-dimensional shape and default as SoCTestTime.
    /// </summary>
    public class SoCStaticPower
    {
        public float[,,] SP;
        public string Unit;

        public SoCStaticPower(float[,,] sp, string u)
        {
            SP = sp;
            Unit = u;
        }
        public SoCStaticPower()
        {
            SP = new float[1,1,1];
            Unit = "";
        }
    }

    /// <summary>
    /// Two-dimensional table with a unit; the default is a single zero cell.
    /// </summary>
    public class SoCSR
    {
        public float[,] StateRetention;
        public string Unit;

        public SoCSR(float[,] sr, string u)
        {
            StateRetention = sr;
            Unit = u;
        }

        public SoCSR()
        {
            StateRetention = new float[1, 1];
            Unit = "";
        }
    }

    /// <summary>
    /// Power limits per level plus an Enable flag. Enable is true after the array constructor and
    /// false after the default one, until it is set explicitly.
    /// </summary>
    public class SoCPowerLimit
    {
        public float[] P_LIMIT;
        public string Unit;

        bool enable;

        public bool Enable
        {
            get { return enable;  }
            set { enable = value; }
        }

        public SoCPowerLimit(float[] v, string u)
        {
            P_LIMIT = v;
            Unit = u;
            Enable = true;
        }
        public SoCPowerLimit()
        {
            P_LIMIT = new float[1];
            Unit = "";
            Enable = false;
        }
    }

    /// <summary>
    /// Pairs an integer period with a unit string.
    /// </summary>
    public class TimeScale
    {
        public int period { get; set; }
        public string unit { get; set; }

        GetMetricUnit mu = new GetMetricUnit();
        /// <summary>
        /// baseunits lists unit strings by position; the default constructor takes position 4 as
        /// the time unit.
        /// </summary>
        String[] baseunits = { "nm", "um", "V", "MHz", "us", "uW", "um^2" };


        /// <summary>
        /// Default constructor, set the TimeScale with the default value, in this case, int = 1 & string = "us" -> 1 us period generator
        /// </summary>
        public TimeScale()
        {
            period = 1;
            unit = baseunits[4];
        }
        /// <summary>
        /// TimeScale's constructor, set the TimeScale with value desired.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="u"></param>
        public TimeScale(int p, string u)
        {
            period = p;
            unit = u;
        }
    }

    /// <summary>
    /// Static helpers that wrap schedule rectangles, floorplan rectangles and point series into
    /// id-tagged records. The Get… variants sort their result, while the GetUpdate… variants keep
    /// the input order.
    /// </summary>
    public class IP2DSoCData
    {
        
        
        /// <summary>
        /// Tags each schedule entry with its island as DetectorId and sorts by the x of its
        /// position p, so the result runs from left to right. List.Sort is not stable, so entries
        /// with equal x may come back in either order.
        /// </summary>
        public static List<Measurement> GetData(List<cRectangle> schedule)
        {
            List<Measurement> data = new List<Measurement>();
            for (int i = 0; i < schedule.Count; i++)
            {
                data.Add(new Measurement
                {
                    DetectorId = schedule[i].island,
                    test = schedule[i]
                });
            }
            data.Sort((Measurement m1, Measurement m2) => m1.test.p.x.CompareTo(m2.test.p.x));
            return data;
        }

        /// <summary>
        /// Tags each floorplan rectangle with the island of its core, read from islandofcore.
        /// Rectangles whose name does not start with "C", and every rectangle when islandofcore is
        /// null, get DetectorId 0.
        /// </summary>
        public static List<cMeasurement> GetCoreDataAndIsland(List<cRectangle> floorplan, string[] islandofcore)
        {
            int islandid = 0;
            List<cMeasurement> data = new List<cMeasurement>();
            for (int i = 0; i < floorplan.Count; i++)
            {
                if (floorplan[i].core.StartsWith("C") && islandofcore != null)
                {
                    // The number after "C" is a 1-based index into islandofcore, and that entry is
                    // parsed with its first character dropped. Example: core "C3" reads
                    // islandofcore[2], and if that entry is "X2" the island is 2. "C0", or a
                    // number beyond the array, throws IndexOutOfRangeException; a non-numeric
                    // suffix throws FormatException.
                    islandid = int.Parse(islandofcore[int.Parse(floorplan[i].core.Substring(1)) - 1].Substring(1));
                    data.Add(new cMeasurement
                    {
                        DetectorId = islandid,
                        core = floorplan[i]
                    });
                }
                else 
                {
                    data.Add(new cMeasurement
                    {
                        DetectorId = 0,
                        core = floorplan[i]
                    });
                }
            }
            // The sort is by x position, not by island, so the result runs from left to right
            // across the floorplan.
            data.Sort((cMeasurement m1, cMeasurement m2) => m1.core.p.x.CompareTo(m2.core.p.x));
            
            return data;
        }

        /// <summary>
        /// Tags each rectangle with its core number (the integer after "C", so "C12" gives 12) and
        /// gives 0 to any other name. It then sorts by that number, so non-core rectangles come
        /// first and cores follow in numeric order. Rectangles with equal numbers keep no set
        /// order, because List.Sort is not stable.
        /// </summary>
        public static List<cMeasurement> GetCoreData(List<cRectangle> floorplan)
        {
            int core = 0;
            List<cMeasurement> data = new List<cMeasurement>();
            for (int i = 0; i < floorplan.Count; i++)
            {
                if (floorplan[i].core.StartsWith("C"))
                {
                    core = int.Parse(floorplan[i].core.Substring(1));
                    
                    data.Add(new cMeasurement
                    {
                        DetectorId = core,
                        core = floorplan[i]
                    });
                }
                else
                {
                    data.Add(new cMeasurement
                    {
                        DetectorId = 0,
                        core = floorplan[i]
                    });
                }
            }
            data.Sort((cMeasurement m1, cMeasurement m2) => m1.DetectorId.CompareTo(m2.DetectorId));

            return data;
        }

        /// <summary>
        /// Tags the floorplan as the one-argument overload does, then appends every grid rectangle
        /// with DetectorId -1.
        /// </summary>
        public static List<cMeasurement> GetCoreData(List<cRectangle> floorplan, List<cRectangle> grid)
        {
            int core = 0;
            List<cMeasurement> data = new List<cMeasurement>();
            for (int i = 0; i < floorplan.Count; i++)
            {
                if (floorplan[i].core.StartsWith("C"))
                {
                    core = int.Parse(floorplan[i].core.Substring(1));

                    data.Add(new cMeasurement
                    {
                        DetectorId = core,
                        core = floorplan[i]
                    });
                }
                else
                {
                    data.Add(new cMeasurement
                    {
                        DetectorId = 0,
                        core = floorplan[i]
                    });
                }
            }

            // The grid entries are added after the floorplan, but the sort below places them
            // first. For example, ids {3, 0, -1, 1} come out as -1, 0, 1, 3: grid, then non-core
            // rectangles, then cores by number.
            for (int j = 0; j < grid.Count; j++)
            {
                data.Add(new cMeasurement
                {
                    DetectorId = -1,
                    core = grid[j]
                });
            }

            data.Sort((cMeasurement m1, cMeasurement m2) => m1.DetectorId.CompareTo(m2.DetectorId));

            return data;
        }

        /// <summary>
        /// Measurement potting tester
        /// </summary>
        public static List<Measurement> GetUpdateData(List<cRectangle> schedule)
        {
            // DetectorId is the entry's position in the input rather than its island, and the list
            // is not sorted. The output therefore matches the input one to one, which GetData's
            // island tagging and sort do not.
            List<Measurement> datas = new List<Measurement>();
            for (int i = 0; i < schedule.Count; i++)
            {
                datas.Add(new Measurement
                {
                    DetectorId = i,
                    test = schedule[i]
                });
            }
            return datas;
        }

        /// <summary>
        /// Gives every point the same id and sorts the points by x in ascending order. An empty
        /// input gives an empty list.
        /// </summary>
        public static List<tMeasurement> GetTemperatureData(int id, List<cPoint> temperature)
        {
            List<tMeasurement> data = new List<tMeasurement>();
            for (int i = 0; i < temperature.Count; i++)
            {
                data.Add(new tMeasurement
                {
                    DetectorId = id,
                    temperaturepoint = temperature[i]
                });
            }
            data.Sort((tMeasurement m1, tMeasurement m2) => m1.temperaturepoint.x.CompareTo(m2.temperaturepoint.x));
            return data;
        }
        
        /// <summary>
        /// Builds the same records as GetTemperatureData but does not sort them, so the points keep
        /// the order in which they were passed.
        /// </summary>
        public static List<tMeasurement> GetUpdateTemperatureData(int id, List<cPoint> temperature)
        {
            List<tMeasurement> data = new List<tMeasurement>();
            for (int i = 0; i < temperature.Count; i++)
            {
                data.Add(new tMeasurement
                {
                    DetectorId = id,
                    temperaturepoint = temperature[i]
                });
            }
            return data;
        }

        //get measurement power
        public static List<pMeasurement> GetPowerData(int id, List<cPoint> power)
        {
            List<pMeasurement> data = new List<pMeasurement>();


            for (int i = 0; i < power.Count; i++)
            {
                data.Add(new pMeasurement
                {
                    DetectorId = id,
                    powerpoint = power[i]
                });
            }
            data.Sort((pMeasurement m1, pMeasurement m2) => m1.powerpoint.x.CompareTo(m2.powerpoint.x));
            return data;
        }
        //get measurement power updated
        public static List<pMeasurement> GetUpdatePowerData(int id, List<cPoint> power)
        {
            List<pMeasurement> data = new List<pMeasurement>();
            for (int i = 0; i < power.Count; i++)
            {
                data.Add(new pMeasurement
                {
                    DetectorId = id,
                    powerpoint = power[i]
                });
            }
            return data;
        }

        /// <summary>
        /// Turns each inner series into a set named after its position, "C0" for the first and "C1"
        /// for the next. The inner lists are stored by reference, not copied. The names are
        /// generated in ascending index order, so the numeric sort leaves the order unchanged.
        /// </summary>
        public static List<pMeasurementSet> GetPowerDataSet(List<List<cPoint>> powerDataSet)
        {
            List<pMeasurementSet> data = new List<pMeasurementSet>();

            for (int i = 0; i < powerDataSet.Count; i++)
            {
                data.Add(new pMeasurementSet
                {
                    coreId = "C" + (i).ToString(),
                    powerSerie = powerDataSet[i]
                });
            }
            // Sorted by the number after "C", so "C2" comes before "C10".
            data.Sort((pMeasurementSet m1, pMeasurementSet m2) => int.Parse(m1.coreId.Substring(1)).CompareTo(int.Parse(m2.coreId.Substring(1))));
            return data;
        }

        /// <summary>
        /// Thermal counterpart of GetPowerDataSet, with the same "C" + index naming starting from
        /// 0.
        /// </summary>
        public static List<tMeasurementSet> GetThermalDataSet(List<List<cPoint>> thermalDataSet)
        {
            List<tMeasurementSet> data = new List<tMeasurementSet>();

            for (int i = 0; i < thermalDataSet.Count; i++)
            {
                data.Add(new tMeasurementSet
                {
                    coreId = "C" + (i).ToString(),
                    thermalSerie = thermalDataSet[i]
                });
            }
            // Same numeric sort as GetPowerDataSet.
            data.Sort((tMeasurementSet m1, tMeasurementSet m2) => int.Parse(m1.coreId.Substring(1)).CompareTo(int.Parse(m2.coreId.Substring(1))));
            return data;
        }
        
    }

    //Measurement for csv generation
    public class Measurement
    {
        /// <summary>
        /// Holds the island for GetData and the list position for GetUpdateData.
        /// </summary>
        public int DetectorId { get; set; }
        public cRectangle test { get; set; }
    }

    public class cMeasurement
    {
        /// <summary>
        /// Holds the island in GetCoreDataAndIsland and the core number in GetCoreData. Non-core
        /// rectangles get 0, and grid rectangles get -1.
        /// </summary>
        public int DetectorId { get; set; }
        public cRectangle core { get; set; }
    }

    public class pMeasurement
    {
        public int DetectorId { get; set; }
        public cPoint powerpoint { get; set; }
    }

    public class pMeasurementSet
    {
        public string coreId { get; set; }
        public List<cPoint> powerSerie { get; set; }
        public pMeasurementSet() { }
        /// <summary>
        /// Builds a placeholder set: coreId "_" and length points, each at (0, 0). cPoint must be a
        /// value type, since its fields are assigned on a local that was never constructed, so each
        /// Add stores its own copy. A length of 0 or less leaves the series empty.
        /// </summary>
        public pMeasurementSet(int length)
        {
            coreId = "_";
            powerSerie = new List<cPoint>();
            for (int i = 0; i < length; i++)
            {
                cPoint point;
                point.x = 0;
                point.y = 0;
                powerSerie.Add(point);
            }

        }
    }
    public class tMeasurement
    {
        public int DetectorId { get; set; }
        public cPoint temperaturepoint { get; set; }
    }

    public class tMeasurementSet
    {
        public string coreId { get; set; }
        public List<cPoint> thermalSerie { get; set; }
        public tMeasurementSet() { }
        /// <summary>
        /// Thermal counterpart of the pMeasurementSet placeholder: coreId "_" and length zero
        /// points.
        /// </summary>
        public tMeasurementSet(int length)
        {
            coreId = "_";
            thermalSerie = new List<cPoint>();
            for (int i = 0; i < length; i++)
            {
                cPoint point;
                point.x = 0;
                point.y = 0;
                thermalSerie.Add(point);
            }

        }
    }

    /// <summary>
    /// Describes one IP core: frame, supported frequencies and voltages, test time, power, wrapper
    /// and placement indices. As an IComparer it compares two cores only by the distance between
    /// their frames.
    /// </summary>
    public class IPCORE : IComparer<IPCORE>
    {
        public string coreName; // IP name
        public LibraryInfo Lib; // IP Library info : ex name: IBMLib , feature size: 130 nm
        public coreFrame Frame; // IP geometry : with and height
        public TDMFrequency TDMFQ; // IP supported frequency for TDM
        public supportedVoltages VoltageLevels; // IP supported voltages for TDM
        public testTime coreTestTime; // IP time per voltage for a reference frequency
        public testPower coreTestDynamicPower; // IP dynamic power per voltage
        public testStaticPower coreTestStaticPower; // IP static power per voltage
        public coreFactor Factor; // Area factor to apply on the time because the IP has change size
        public testWrapper coreWrapper; // IP test wrapper
        public int index; //index position in the vector of IP
        public int layer; //layer number
        public int island; //Voltage island number
        public testLoad coreTestLoad; // IP testload
        public stateRetention coreStateRetention;

        public IPCORE()
        {
        }

        /// <summary>
        /// The frame, test time, dynamic power and static power passed in are scaled by the
        /// matching coreFactor fields before being stored. The other arguments are stored
        /// unchanged, and coreTestLoad stays null in this overload.
        /// </summary>
        public IPCORE(string n, LibraryInfo l, coreFrame r, coreFactor cf, TDMFrequency f, supportedVoltages v, testTime t, stateRetention sr, testPower p,testStaticPower sp, int index, int island, int layer, testWrapper w)
        {
            coreName = n;
            Lib = l;
            // The factor is applied once here, at construction. The given frame, time and power
            // objects come back modified, so build fresh ones for each core, and a copy of a
            // built core takes new coreFactor().
            Frame = ApplyAreaFactor(r, cf.A); //To apply area factor
            TDMFQ = f;
            VoltageLevels = v;
            coreTestTime = ApplyDelayFactor(t, cf.T); //To apply area factor
            coreStateRetention = sr;
            coreTestDynamicPower = ApplyDynamicPowerFactor(p, cf.P); // To apply power factor
            coreTestStaticPower = ApplyStaticPowerFactor(sp, cf.SP);
            Factor = cf;
            this.index = index;
            this.island = island;
            this.layer = layer;
            coreWrapper = w;
        }
        
        /// <summary>
        /// Same as the previous constructor, but also stores the test load.
        /// </summary>
        public IPCORE(string n, LibraryInfo l, coreFrame r, coreFactor cf, TDMFrequency f, supportedVoltages v, testTime t, stateRetention sr, testPower p, testStaticPower sp, int index, int island, int layer, testWrapper w, testLoad load)
        {
            coreName = n;
            Lib = l;
            Frame = ApplyAreaFactor(r, cf.A); //To apply area factor
            TDMFQ = f;
            VoltageLevels = v;
            coreTestTime = ApplyDelayFactor(t, cf.T); //To apply area factor
            coreStateRetention = sr;
            coreTestDynamicPower = ApplyDynamicPowerFactor(p, cf.P); // To apply power factor
            coreTestStaticPower = ApplyStaticPowerFactor(sp, cf.SP);
            Factor = cf;
            this.index = index;
            this.island = island;
            this.layer = layer;
            coreWrapper = w;
            coreTestLoad = load;
        }

        // Method to apply factor on area factor on time, but not on frequency.
        // Because IP gain surface, so should have more measurement points in the same time.
        // Also this factor doesm't being applied on frequency because if IP gain surface, they as the same core frequency and supported by TDM generator.
        public coreFrame ApplyAreaFactor(coreFrame cf, float a)
        {
            // Divides the rectangle's position and size by a, so the area falls by a squared. With
            // a = 2, a 100 by 40 frame at (10, 20) becomes 50 by 20 at (5, 10). The coreFrame
            // passed in is changed in place and also returned. a = 1, the coreFactor default,
            // leaves it unchanged; a = 0 gives infinite float values rather than an exception.
            cf.rect.x = cf.rect.x / Convert.ToSingle(a);
            cf.rect.y = cf.rect.y / Convert.ToSingle(a);
            cf.rect.width = cf.rect.width / Convert.ToSingle(a);
            cf.rect.height = cf.rect.height / Convert.ToSingle(a);
            return cf;
        }

        public testTime ApplyDelayFactor(testTime T, float t)
        {
            // Divides each TI_TIME entry by t in place; for example, t = 2 turns 100 into 50. Only
            // the flat array is scaled, so a 2-D TIME filled earlier differs from it until
            // convert2D is called again.
            for (int i = 0; i < T.TI_TIME.Length; i++)
            {
                T.TI_TIME[i] = T.TI_TIME[i] / t;
            }
            return T;
        }

        public testPower ApplyDynamicPowerFactor(testPower P, float p)
        {
            // Same in-place division of P_CORE by p; the 2-D P table is left unchanged.
            for (int i = 0; i < P.P_CORE.Length; i++)
            {
                P.P_CORE[i] = P.P_CORE[i] / p;
            }
            return P;
        }

        public testStaticPower ApplyStaticPowerFactor(testStaticPower SP, float sp)
        {
            // Same in-place division of SP_CORE by sp; the 2-D SP table is left unchanged.
            for (int i = 0; i < SP.SP_CORE.Length; i++)
            {
                SP.SP_CORE[i] = SP.SP_CORE[i] / sp;
            }
            return SP;
        }

        public float Distance(IPCORE p_P)
        {
            // Builds a Rectangletree for each frame from its min and max corners, passing 0 for
            // the last two arguments. It returns the distance that Rectangletree.distance reports
            // between the two rectangles.
            Rectangletree r1 = new Rectangletree(Frame.rect.xMin, Frame.rect.yMin, Frame.rect.xMax, Frame.rect.yMax, 0, 0);
            Rectangletree r2 = new Rectangletree(p_P.Frame.rect.xMin, p_P.Frame.rect.yMin, p_P.Frame.rect.xMax, p_P.Frame.rect.yMax, 0, 0);
            return r1.distance(r2);
        }

        /// <summary>
        /// Static form of the same measure between two cores, with the result widened to double.
        /// </summary>
        public static double Distance(IPCORE p_P1, IPCORE p_P2)
        {
            Rectangletree r1 = new Rectangletree(p_P1.Frame.rect.xMin, p_P1.Frame.rect.yMin, p_P1.Frame.rect.xMax, p_P1.Frame.rect.yMax, 0, 0);
            Rectangletree r2 = new Rectangletree(p_P2.Frame.rect.xMin, p_P2.Frame.rect.yMin, p_P2.Frame.rect.xMax, p_P2.Frame.rect.yMax, 0, 0);
            return r1.distance(r2);
        }

        /// <summary>
        /// Maps the distance to a three-way result: 0 when the frames are at distance 0, 1 when the
        /// distance is positive, and -1 otherwise. The result depends only on that distance, not on
        /// which core is passed first.
        /// </summary>
        public int Compare(IPCORE p_P1, IPCORE p_P2)
        {
            int comp = 0;
            double d = Distance(p_P1, p_P2);
            if (d == 0)
            {
                comp = 0;
            }
            else if (d > 0)
            {
                comp = 1;
            }
            else
            {
                comp = -1;
            }
            return comp;
        }


    }

    /// <summary>
    /// Library name, feature size and its unit. The default constructor sets the size to 0 and both
    /// strings to empty.
    /// </summary>
    public class LibraryInfo
    {
        public string libraryName;
        public float featureSize;
        public string featureUnit;

        public LibraryInfo(string ln, float fs, string fu)
        {
            libraryName = ln;
            featureSize = fs;
            featureUnit = fu;
        }
        public LibraryInfo()
        {
            libraryName = "";
            featureSize = 0;
            featureUnit = "";
        }

    }

    /// <summary>
    /// Core geometry as a Unity Rect plus a length unit. SurfaceUnit is the unit in parentheses
    /// followed by ^2, so "um" gives "(um)^2".
    /// </summary>
    public class coreFrame
    {
        public Rect rect;
        public string Unit;
        public string SurfaceUnit;


        public coreFrame(Rect r, string u)
        {
            rect = r;
            Unit = u;
            SurfaceUnit = "(" + u + ")^2";
        }
        public coreFrame()
        {
            rect = new Rect();
            Unit = "";
            SurfaceUnit = "";
        }

        public float GetSurface()
        {
            // Returns width times height in the squared unit. After ApplyAreaFactor with a = 2, a
            // 100 by 40 frame returns 1000 instead of 4000.
            return rect.width * rect.height;
        }

    }

    /// <summary>
    /// Divisors used by the IPCORE constructors: A for the frame, T for test time, P for dynamic
    /// power and SP for static power. The default of 1 for each leaves all data unscaled.
    /// </summary>
    public class coreFactor
    {
        public float A;
        public float T;
        public float P;
        public float SP;


        public coreFactor(float a, float t, float p, float sp)
        {
            A = a;
            T = t;
            P = p;
            SP = sp;
        }
        public coreFactor()
        {
            A = 1;
            T = 1;
            P = 1;
            SP = 1;
        }
    }

    /// <summary>
    /// Frequency array plus unit; the default is a single zero entry.
    /// </summary>
    public class TDMFrequency
    {
        public float[] FQ;
        public string Unit;

        public TDMFrequency(float[] f, string u)
        {
            FQ = f;
            Unit = u;
        }
        public TDMFrequency()
        {
            FQ = new float[1];
            Unit = "";
        }
    }

    /// <summary>
    /// Voltage array plus unit; the default is a single zero entry.
    /// </summary>
    public class supportedVoltages
    {
        public float[] V_LEVEL;
        public string Unit;

        public supportedVoltages(float[] v, string u)
        {
            V_LEVEL = v;
            Unit = u;
        }
        public supportedVoltages()
        {
            V_LEVEL = new float[1];
            Unit = "";
        }
    }

    /// <summary>
    /// Keeps test times in two forms: the flat TI_TIME array, which ApplyDelayFactor scales, and
    /// the 2-D TIME grid of fN by vN. convert1D and convert2D copy from one form to the other.
    /// Neither runs automatically, so after changing one form, call the matching method to rebuild
    /// the other.
    /// </summary>
    public class testTime
    {
        float[] ti_time = new float[1];
        public float[] TI_TIME {
            get { return ti_time; }
            set { ti_time = value; }
        }

        float[,] time = new float[1,1];
        public float[,] TIME
        {
            get { return time; }
            set { time = value; }
        }

        string unit = "";
        public string Unit {
            get { return unit; }
            set { unit = value; }
        }

        public testTime(float[] t, string u)
        {
            TI_TIME = t;
            Unit = u;
        }
        public testTime()
        {
            TI_TIME = new float[1];
            Unit = "";
        }

        public void convert1D(int fN, int vN)
        {
            // Flattens TIME into TI_TIME column by column, placing element [fi, vi] at index fi +
            // vi * fN. With fN = 3 and vN = 2, [2, 0] goes to index 2 and [1, 1] goes to index 4.
            // If TIME is not fN by vN, the call does nothing and TI_TIME keeps its old contents.
            if (TIME.GetLength(0) == fN && TIME.GetLength(1) == vN) {
                TI_TIME = new float[fN*vN];
                for (int fi = 0; fi < fN; fi++)
                {
                    for (int vi = 0; vi < vN; vi++)
                    {
                        TI_TIME[fi + vi * fN] = TIME[fi, vi];

                    }
                }
            }
        }

        public void convert2D(int fN, int vN)
        {
            // Rebuilds TIME from TI_TIME with the same index fi + vi * fN, so calling convert2D
            // after convert1D with the same sizes restores the grid. If the length is not fN * vN,
            // nothing changes. Six entries fit both 3 by 2 and 2 by 3, and the sizes chosen decide
            // where each value lands.
            if (TI_TIME.Length == fN * vN)
            {
                TIME = new float[fN, vN];
                for (int fi = 0; fi < fN; fi++)
                {
                    for (int vi = 0; vi < vN; vi++)
                    {
                        TIME[fi,vi] = TI_TIME[fi + vi * fN];

                    }
                }
            }
        }
    }

    /// <summary>
    /// Dynamic power in a flat P_CORE form and a 2-D P form, using the same layout and conversion
    /// rules as testTime. Enable is true after the array constructor and false after the default
    /// one, until it is set.
    /// </summary>
    public class testPower
    {
        float[] p_core = new float[1];
        public float[] P_CORE
        {
            get { return p_core; }
            set { p_core = value; }
        }

        float[,] p = new float[1, 1];
        public float[,] P
        {
            get { return p; }
            set { p = value; }
        }

        string unit = "";
        public string Unit
        {
            get { return unit; }
            set { unit = value; }
        }

        bool enable;

        public bool Enable
        {
            get { return enable; }
            set { enable = value; }
        }

        public testPower(float[] p, string u)
        {
            P_CORE = p;
            Unit = u;
            Enable = true;
        }
        public testPower()
        {
            P_CORE = new float[1];
            Unit = "";
            Enable = false;
        }

        public void convert1D(int fN, int vN)
        {
            // Same column-by-column flattening as testTime.convert1D; the call does nothing unless
            // P is fN by vN.
            if (P.GetLength(0) == fN && P.GetLength(1) == vN)
            {
                P_CORE = new float[fN * vN];
                for (int fi = 0; fi < fN; fi++)
                {
                    for (int vi = 0; vi < vN; vi++)
                    {
                        P_CORE[fi + vi * fN] = P[fi, vi];

                    }
                }
            }
        }

        public void convert2D(int fN, int vN)
        {
            // Inverse of convert1D; the call does nothing unless P_CORE has exactly fN * vN
            // entries.
            if (P_CORE.Length == fN * vN)
            {
                P = new float[fN, vN];
                for (int fi = 0; fi < fN; fi++)
                {
                    for (int vi = 0; vi < vN; vi++)
                    {
                        P[fi, vi] = P_CORE[fi + vi * fN];

                    }
                }
            }
        }
    }

    /// <summary>
    /// Static power in the same two forms as testPower, with the same Enable rule and the same
    /// conversions.
    /// </summary>
    public class testStaticPower
    {
        float[] sp_core = new float[1];
        public float[] SP_CORE
        {
            get { return sp_core; }
            set { sp_core = value; }
        }

        float[,] sp = new float[1, 1];
        public float[,] SP
        {
            get { return sp; }
            set { sp = value; }
        }

        string unit = "";
        public string Unit
        {
            get { return unit; }
            set { unit = value; }
        }

        bool enable;

        public bool Enable
        {
            get { return enable; }
            set { enable = value; }
        }

        public testStaticPower(float[] sp, string u)
        {
            SP_CORE = sp;
            Unit = u;
            Enable = true;
        }
        public testStaticPower()
        {
            SP_CORE = new float[1];
            Unit = "";
            Enable = false;
        }

        public void convert1D(int fN, int vN)
        {
            // Flattens SP into SP_CORE at index fi + vi * fN, but only when SP is fN by vN.
            if (SP.GetLength(0) == fN && SP.GetLength(1) == vN)
            {
                SP_CORE = new float[fN * vN];
                for (int fi = 0; fi < fN; fi++)
                {
                    for (int vi = 0; vi < vN; vi++)
                    {
                        SP_CORE[fi + vi * fN] = SP[fi, vi];

                    }
                }
            }
        }

        public void convert2D(int fN, int vN)
        {
            // Rebuilds SP from SP_CORE, but only when the length is fN * vN.
            if (SP_CORE.Length == fN * vN)
            {
                SP = new float[fN, vN];
                for (int fi = 0; fi < fN; fi++)
                {
                    for (int vi = 0; vi < vN; vi++)
                    {
                        SP[fi, vi] = SP_CORE[fi + vi * fN];

                    }
                }
            }
        }
    }

    /**
     * This class is used to store the load, named testload for the moment, needed to run the test on an IP ( eg resistor charge to evaluate the resitance )
     * Time needed to charge and discharge is considered on the test time
     */
    public class testLoad
    {
        /// <summary>
        /// Load value with a unit; the default is 0 with an empty unit.
        /// </summary>
        public float Load;
        public string Unit;

        public testLoad(float l, string u)
        {
            Load = l;
            Unit = u;
        }
        public testLoad()
        {
            Load = 0;
            Unit = "";
        }
    }

    /*
     *  This class is used to store the test wrapper of an IP or the IP in global,because if enable the IP can be use only in
     *  lateral side of the floorplan. Because test wrapper are organize in function of IP width.
     *  0: no TAM
     *  1: TAM in the bottom side
     *  2: TAM in the lateral side
     */
    public class testWrapper
    {
        /// <summary>
        /// PP holds the wrapper code listed above. The int constructor enables the wrapper; the
        /// default keeps PP at 1 with Enable set to false.
        /// </summary>
        public int PP;
        bool enable;
        /**
         * Property to set/get the value of enable
         */
        public bool Enable
        {
            get { return enable; }
            set { enable = value; }
        }
        public testWrapper(int l)
        {
            PP = l;
            Enable = true;
        }
        public testWrapper()
        {
            PP = 1; //TAM in bottom side to default
            Enable = false;
        }
    }

    /*
     * This class store the value to store the scan chain value ( worst case) to evaluete the time from on
     * state to the other state and storing values on the memory
     */
    public class stateRetention
    {
        /// <summary>
        /// One retention time per entry with a unit. Enable follows the same rule as the other test
        /// data types: true after the data constructors and false after the default one.
        /// </summary>
        public float[] SR_TIME;
        public string Unit;
        bool enable;
        /**
         * Property to set/get the value of enable
         */
        public bool Enable
        {
            get { return enable; }
            set { enable = value; }
        }
        public stateRetention(float[] t, string u)
        {
            SR_TIME = t;
            Unit = u;
            Enable = true;
        }
        public stateRetention()
        {
            SR_TIME = new float[1];
            Unit = "";
            Enable = false;
        }

        //Only TIME array in the right size
        public stateRetention(int vl)
        {
            // Fills vl entries with 40, sets the unit to "us" and enables the instance. A vl of 0
            // gives an empty array.
            SR_TIME = new float[vl];
            for (int i = 0; i < vl; i++)
            {
                SR_TIME[i] = 40;
            }
            Unit = "us";
            Enable = true;
        }
    }
    
    //Ref: The Unified Code for Units of Measure http://unitsofmeasure.org/

    public class MetricUnit
    {
        /// <summary>
        /// Describes a unit by integer exponents for length, voltage, frequency, time and power,
        /// plus the factor c. Two units count as equal in equals when all five exponents agree and
        /// their c values are within 0.1 %.
        /// </summary>
        public String name;
        public String abbrev;
        public int LENGTH;      // L
        public int VOLTAGE;     // V
        public int FREQUENCY;   // f
        public int TIME;        // t
        public int POWER;       // p
        public double c;          // conversion factor to same unit presented in system type is given,

        public MetricUnit()
        {

        }

        public int hashCode()
        {
            // Packs the five exponents as digits of a base-4 number in the order length, voltage,
            // frequency, time, power. Length 1 with the rest 0 gives 256, and time 1 alone gives
            // 4. Codes are distinct only while each exponent stays within 0 to 3. c is not part of
            // the code, so units that differ only in c share it.
            return (((this.LENGTH * 4 + this.VOLTAGE) * 4 + this.FREQUENCY) * 4 + this.TIME) * 4 + this.POWER;
        }

        public MetricUnit(String name, String abbrev, double c, int l, int v, int f, int t, int p)
        {
            this.name = name;
            this.abbrev = abbrev;
            this.c = c;
            this.LENGTH = l;
            this.VOLTAGE = v;
            this.FREQUENCY = f;
            this.TIME = t;
            this.POWER = p;
        }
        public MetricUnit(String name, String abbrev, int l, int v, int f, int t, int p)
        {
            this.name = name;
            this.abbrev = abbrev;
            // This overload sets c to 1, so the unit is taken as equal in size to its base unit.
            this.c = 1;
            this.LENGTH = l;
            this.VOLTAGE = v;
            this.FREQUENCY = f;
            this.TIME = t;
            this.POWER = p;
        }
        public MetricUnit(double c, int l, int v, int f, int t, int p)
        {
            // This overload leaves name and abbrev empty and sets only the factor and exponents.
            this.name = "";
            this.abbrev = "";
            this.c = c;
            this.LENGTH = l;
            this.VOLTAGE = v;
            this.FREQUENCY = f;
            this.TIME = t;
            this.POWER = p;
        }

        public bool equals(Object other)
        {
            // Casts other directly, so an object of another type throws InvalidCastException, and
            // null throws NullReferenceException at the first field read. The c check is relative
            // to this instance's c. For example, c values of 1000 and 1000.5 differ by a ratio of
            // 0.0005, which is under 0.001, so they count as equal.
            MetricUnit otherMetricUnit = (MetricUnit)other;
            return (this.LENGTH == otherMetricUnit.LENGTH)
                && (this.VOLTAGE == otherMetricUnit.VOLTAGE)
                && (this.FREQUENCY == otherMetricUnit.FREQUENCY)
                && (this.TIME == otherMetricUnit.TIME)
                && (this.POWER == otherMetricUnit.POWER)
                && (Math.Abs(this.c - otherMetricUnit.c)/this.c < 0.001);
        }
    }
}
