/*
 * Builds a fixed catalogue of metric units. Each unit has a name, an abbreviation and five
 * exponents for length, voltage, frequency, time and power, and the prefixed units also have a
 * scale factor. Initialize creates every unit, gathers them into arrays and fills three lookup
 * tables: by full name, by abbreviation, and by hashCode value for the six unscaled units only.
 * mult combines two units by multiplying their factors and adding their exponents. It then returns
 * a catalogue unit instead when the result's dimension matches one of those six.
 */
using System.Collections.Generic;

namespace TDMSLibrary2DSoC
{
    public class GetMetricUnit
    {

     
        /// <summary>
        /// These stay null until Initialize runs; the constructor calls it, so every new object has
        /// them set.
        /// </summary>
        public MetricUnit METER, VOLT, HERTZ, SEC, WATT, SURFACE, NM, uM, MM, CM, NM2, uM2, MM2, CM2, MV, uV, KH, MH, GH, PS, NS, uS, MS, NW, uW, MW, KW;
        public MetricUnit[] muArray;
        public MetricUnit[] Dimension;
        /// <summary>
        /// Initialize creates each dictionary anew, so calling it a second time replaces the tables
        /// instead of adding duplicate keys.
        /// </summary>
        public Dictionary<string, MetricUnit> unitsByName;
        public Dictionary<string, MetricUnit> unitsByAbrev;
        public Dictionary<int, MetricUnit> unitsByDimension;


        public GetMetricUnit()
        {
            Initialize();
        }

        public void Initialize()
        {
            unitsByName = new Dictionary<string, MetricUnit>();
            unitsByAbrev = new Dictionary<string, MetricUnit>();
            unitsByDimension = new Dictionary<int, MetricUnit>();

            // These six pass no scale factor, and the five numbers are the exponents. SURFACE is
            // length squared (2,0,0,0,0) and VOLT sets only the voltage exponent.
            METER = new MetricUnit("meter", "m", 1, 0, 0, 0, 0);
            SURFACE = new MetricUnit("squaremeters", "m^2", 2, 0, 0, 0, 0);
            VOLT = new MetricUnit("Volt", "V", 0, 1, 0, 0, 0);
            HERTZ = new MetricUnit("Hertz", "Hz", 0, 0, 1, 0, 0);
            SEC = new MetricUnit("second", "s", 0, 0, 0, 1, 0);
            WATT = new MetricUnit("watt", "W", 0, 0, 0, 0, 1);

            // Prefixed units pass the factor first, then the same five exponents. Nanometer is
            // 1e-9 with length exponent 1, and its square is 1e-18 with length exponent 2.
            NM = new MetricUnit("nanometer", "nm", 1e-9, 1, 0, 0, 0, 0);
            uM = new MetricUnit("micrometer", "um", 1e-6, 1, 0, 0, 0, 0);
            MM = new MetricUnit("millimeter", "mm", 1e-3, 1, 0, 0, 0, 0);
            CM = new MetricUnit("centimeter", "cm", 1e-2, 1, 0, 0, 0, 0);
            NM2 = new MetricUnit("square nanometer", "nm^2", 1e-18, 2, 0, 0, 0, 0);
            uM2 = new MetricUnit("square micrometer", "um^2", 1e-12, 2, 0, 0, 0, 0);
            MM2 = new MetricUnit("square millimeter", "mm^2", 1e-6, 2, 0, 0, 0, 0);
            CM2 = new MetricUnit("square centimeter", "cm^2", 1e-4, 2, 0, 0, 0, 0);

            uV = new MetricUnit("microvolt", "uV", 1e-6, 0, 1, 0, 0, 0);
            MV = new MetricUnit("millivolt", "mV", 1e-3, 0, 1, 0, 0, 0);

            GH = new MetricUnit("Gigahertz", "GHz", 1e9, 0, 0, 1, 0, 0);
            MH = new MetricUnit("Megahertz", "MHz", 1e6, 0, 0, 1, 0, 0);
            KH = new MetricUnit("Kilohertz", "KHz", 1e3, 0, 0, 1, 0, 0);

            PS = new MetricUnit("picosecond", "ps", 1e-12, 0, 0, 0, 1, 0);
            NS = new MetricUnit("nanosecond", "ns", 1e-9, 0, 0, 0, 1, 0);
            uS = new MetricUnit("microsecond", "us", 1e-6, 0, 0, 0, 1, 0);
            MS = new MetricUnit("millisecond", "ms", 1e-3, 0, 0, 0, 1, 0);

            NW = new MetricUnit("nanowatt", "nW", 1e-9, 0, 0, 0, 0, 1);
            uW = new MetricUnit("microwatt", "uW", 1e-6, 0, 0, 0, 0, 1);
            MW = new MetricUnit("milliwatt", "mW", 1e-3, 0, 0, 0, 0, 1);
            KW = new MetricUnit("kilowatt", "kW", 1e3, 0, 0, 0, 0, 1);



            // Each name and abbreviation in muArray must be unique, because Dictionary.Add throws
            // ArgumentException on a repeated key. Dimension holds only the unscaled units used
            // for dimension lookup.
            muArray = new MetricUnit[] { METER, VOLT, HERTZ, SEC, WATT, SURFACE, NM, uM, MM, CM, NM2, uM2, MM2, CM2, MV, uV, KH, MH, GH, PS, NS, uS, MS, NW, uW, MW, KW };
            Dimension = new MetricUnit[] { METER, VOLT, HERTZ, SEC, WATT, SURFACE };

            foreach (MetricUnit mu in muArray)
            {
                unitsByName.Add(mu.name, mu);
            }

            foreach (MetricUnit mu in muArray)
            {
                unitsByAbrev.Add(mu.abbrev, mu);
            }
            // Keys come from MetricUnit.hashCode, so two base units giving the same value would
            // make Add throw here.
            foreach (MetricUnit mu in Dimension)
            {
                unitsByDimension.Add(mu.hashCode(), mu);
            }
        }

        /// <summary>
        /// Multiplies the factors and adds the exponents. For mm times cm, c becomes 1e-3 * 1e-2 =
        /// 1e-5 with length exponent 2. If that dimension's hashCode matches SURFACE, the stored
        /// SURFACE instance is returned instead of temp, since only the hash is compared. Otherwise
        /// the unnamed temp unit from the six-argument constructor is returned.
        /// </summary>
        public MetricUnit mult(MetricUnit u1, MetricUnit u2)
        {
            MetricUnit temp = new MetricUnit(u1.c * u2.c, u1.LENGTH + u2.LENGTH, u1.VOLTAGE + u2.VOLTAGE, u1.FREQUENCY + u2.FREQUENCY, u1.TIME + u2.TIME, u1.POWER + u2.POWER);
            MetricUnit ans;
            if (!unitsByDimension.TryGetValue(temp.hashCode(), out ans) || ans == null)
                return temp;
            else
                return ans;
        }
    }
}
