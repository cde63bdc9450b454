/*
 * Derives the geometry of a 2D chip layout. It reads either a .flp floorplan and an .icd distance
 * matrix that share the base name of a given path, or a list of IPCORE objects. Both routes take
 * the layout's width and height as the largest xMax and yMax rounded to six decimals, sum the core
 * areas, and split the width and height into cells using conf.rows and conf.cols. The file route
 * reads the distances first, then the floorplan, then calls Initialize and geometrystats.
 * geometrystats reads interCoreDistance, so it relies on the .icd parse having filled it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;
using TDMSLibrary2DSoC;


namespace TDMSLibrary2DSoC
{
    public class IP2DSoCBox
    {
        /// <summary>
        /// cw is the width divided by conf.rows and ch is the height divided by conf.cols, so
        /// binwidth and binheight rebuild the full extent up to rounding. For a width of 0.01 and 4
        /// rows, cw is 0.0025 and binwidth is 0.01.
        /// </summary>
        public float surface, binheight, binwidth, cw, ch, NormalBinheight;
        public float[] fpheight, fpwidth, fsurface;
        /// <summary>
        /// A square matrix sized by the .icd line count minus one; it stays null if that file is
        /// absent or cannot be parsed.
        /// </summary>
        public float[,] interCoreDistance;
        public List<Rect> CoreRect;
        public geometryStatistics gs;

      
        public IP2DSoCBox()
        {}

        /// <summary>
        /// Both file names drop the last four characters of socname, so "chip.xyz" maps to
        /// "chip.icd" and "chip.flp". A name shorter than four characters makes Remove throw.
        /// </summary>
        public IP2DSoCBox(string socname, hotspotConf2D conf)// parseIP2DSoBox
        {
          
            if (System.IO.File.Exists(socname.Remove(socname.Length - 4) + ".icd"))
            {
                getDistance(socname);
            }

            if (System.IO.File.Exists(socname.Remove(socname.Length - 4) + ".flp"))
            {
                getFloorplan(socname);
                if (CoreRect != null)
                {
                    GetSurface();
                }
                
                // Initialize indexes the last element of CoreRect, so a floorplan with no core
                // lines makes it throw.
                Initialize(conf);
                geometrystats();
            }
         

        }


        /// <summary>
        /// Sorts the caller's list in place, first by yMax and then by xMax, so on return the list
        /// is ordered by xMax. An empty list makes the index Count - 1 throw.
        /// </summary>
        public IP2DSoCBox(List<IPCORE> flpcores, hotspotConf2D conf)
        {

      
            this.fpheight = new float[1];
            this.fpwidth = new float[1];
            this.fsurface = new float[1];

            flpcores.Sort(delegate (IPCORE p1, IPCORE p2) { return p1.Frame.rect.yMax.CompareTo(p2.Frame.rect.yMax); }); //order by yMax the largest yMax is the last
            this.fpheight[0] = (float)Math.Round(flpcores[flpcores.Count - 1].Frame.rect.yMax , 6);//take it
            
            flpcores.Sort(delegate (IPCORE p1, IPCORE p2) { return p1.Frame.rect.xMax.CompareTo(p2.Frame.rect.xMax); }); //order by xMax the largest xMax is the last
            this.fpwidth[0] = (float)Math.Round(flpcores[flpcores.Count - 1].Frame.rect.xMax , 6); //take it

            this.fsurface[0] = GetSurfaceWFP(flpcores);

            this.cw = (float)Math.Round(fpwidth.Max() / conf.rows, 6);
            this.ch = (float)Math.Round(fpheight.Max() / conf.cols, 6);

            this.binwidth = conf.rows * this.cw;
            this.binheight = conf.cols * this.ch;
         

            this.surface = this.fsurface.Max();
            this.NormalBinheight = this.fpheight.Max();
            


        }


        

        /// <summary>
        /// Performs the same computation as the list constructor but over CoreRect, which it leaves
        /// sorted by xMax. Each extent array has one slot, so Max returns that single value.
        /// </summary>
        public void Initialize(hotspotConf2D conf)
        {
            this.fpheight = new float[1];
            this.fpwidth = new float[1];
            this.fsurface = new float[1];

            

            CoreRect.Sort(delegate (Rect p1, Rect p2) { return p1.yMax.CompareTo(p2.yMax); }); //order by yMax the largest yMax is the last
            this.fpheight[0] = (float)Math.Round( CoreRect[CoreRect.Count - 1].yMax ,6);//take it


            CoreRect.Sort(delegate (Rect p1, Rect p2) { return p1.xMax.CompareTo(p2.xMax); }); //order by xMax the largest xMax is the last
            this.fpwidth[0] = (float)Math.Round( CoreRect[CoreRect.Count - 1].xMax ,6); //take it

            this.fsurface[0] = GetSurface();

            this.cw = (float)Math.Round(fpwidth.Max() / conf.rows, 6);
            this.ch = (float)Math.Round(fpheight.Max() / conf.cols, 6);

            this.binwidth = conf.rows * this.cw;
            this.binheight = conf.cols * this.ch;


            this.surface = this.fsurface.Max();
            this.NormalBinheight = this.fpheight.Max();
        }

        /// <summary>
        /// Adds up each core's Frame.GetSurface result after converting it to float; an empty list
        /// gives 0.
        /// </summary>
        public float GetSurfaceWFP(List<IPCORE> cores)
        {
            float surface = 0;


            for (int i = 0; i < cores.Count; i++)
            {

               
              
                surface = surface + System.Convert.ToSingle(cores[i].Frame.GetSurface());
               
            }

            return surface;
        }

        /// <summary>
        /// Sums width times height over CoreRect with no overlap handling, so shared area counts
        /// once per rectangle; an empty list gives 0.
        /// </summary>
        public float GetSurface()
        {
            float surface = 0;


            for (int i = 0; i < CoreRect.Count; i++)
            {

                surface = surface + (CoreRect[i].width * CoreRect[i].height);



            }

            return surface;
        }
        /**
     * Parses floorplan .flp
     */
        public void getFloorplan(string socname)//PARSE FLP
        {
            
            string flpname = socname.Remove(socname.Length - 4) + ".flp";
          
            // Any parse error stops reading and is reported, leaving CoreRect holding the cores
            // read so far.
            try
            {
                // The new list replaces any earlier floorplan, even when parsing fails afterwards.
                this.CoreRect = new List<Rect>();
               foreach (String line in System.IO.File.ReadAllLines(flpname))
                {
                    // Lines are tab-separated, and only those whose first field starts with "C"
                    // are read. Fields 1 to 4 give width, height, x and y, parsed with the
                    // invariant culture so the decimal separator is always a dot. A shorter line
                    // throws and ends the loop.
                    String[] split = line.Split('\t');
                    if (split[0].StartsWith("C"))
                    {
                        float w = float.Parse(split[1], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                        float h = float.Parse(split[2], System.Globalization.CultureInfo.InvariantCulture.NumberFormat); 
                        float x = float.Parse(split[3], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                        float y = float.Parse(split[4], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                      this.CoreRect.Add(new Rect(x, y, w, h));
                    
                    }
                }
                
            }
          
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
         

        }

        public void getDistance(string socname)//PARSE ICD
        {
            string icdname = socname.Remove(socname.Length - 4) + ".icd";
         

            // Rows with more columns than lines overflow the matrix and end parsing with a
            // message, keeping the values already stored.
            try
            {
                String[] text = System.IO.File.ReadAllLines(icdname);
                this.interCoreDistance = new float[text.Length - 1, text.Length - 1];
                for (int i = 1; i < text.Length; i++)
                {
                    for (int j = 1; j < text[i].Split('\t').Length; j++)
                    {
                        
                        this.interCoreDistance[i - 1, j - 1] = float.Parse(text[i].Split('\t')[j], System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                    }
                }

            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
          

        }

        public  void geometrystats()
        {
            // Every cell, diagonal included, goes into one flat list. A 0 x 0 matrix leaves the
            // list empty, and Max then throws InvalidOperationException.
            List<double> inter = new List<double>();
            
            for (int i = 0; i < this.interCoreDistance.GetLength(0); i++)
            {
                for(int j = 0; j < this.interCoreDistance.GetLength(1); j++)
                {
                    inter.Add(this.interCoreDistance[i,j]);
                }
            }


            gs.max = inter.Max();
            gs.min = inter.Min();
            gs.mean = inter.Mean();
            gs.variance = inter.Variance();
            // SampleVariance receives the mean just computed and the range 0 to Count, which
            // covers the whole list.
            gs.samplevariation = inter.SampleVariance(gs.mean, 0, inter.Count);
            gs.standarddeviation = inter.StandardDeviation();
        }

    }
}
