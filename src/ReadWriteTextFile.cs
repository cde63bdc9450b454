/*
 * Helpers that write string lines to a text file (overwriting or appending), read a whole file
 * into lines, and split an embedded resource string into lines.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using TDMSLibrary2DSoC.Properties;

namespace TDMSLibrary2DSoC
{
    public class ReadWriteTextFile
    {
        /// <summary>
        /// StreamWriter(name) truncates an existing file, and each element becomes one line ending
        /// in the platform newline.
        /// </summary>
        public  void writeFile(String[] lines, String name)
        {
            using StreamWriter file = new StreamWriter(name);
            foreach (String line in lines)
            {

                file.WriteLine(line);
            }
            file.Close();
        }

        public  void writeFileFromList(List<String> lines, String name)
        {
            using StreamWriter file = new StreamWriter(name);
            foreach (String line in lines)
            {
                
                file.WriteLine(line);
            }
            file.Close();
        }
       
        /// <summary>
        /// Passing true opens the file for appending and creates it when absent.
        /// </summary>
        public  void AppendToFileFromList(List<String> lines, String name)
        {
            using StreamWriter file = new StreamWriter(name,true);
            foreach (String line in lines)
            {
                
                file.WriteLine(line);
            }
            file.Close();
        }


        /// <summary>
        /// Any read failure, including a missing file, returns null instead of an exception, so
        /// callers must check for null.
        /// </summary>
        public String[] readtxtfile(String filename)
        {
            try
            {
                String[] lines = File.ReadAllLines(filename);
                return lines;

            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Splits only on Environment.NewLine and keeps empty entries. ResourceManager.GetString
        /// returns null for an unknown name, so Split then throws NullReferenceException, which
        /// nothing here catches.
        /// </summary>
        public String[] getBenchmarksDataFromFile(String benchmark)
        {
            String[] lines = null;


            {
                lines = Resources.ResourceManager.GetString(benchmark).Split
               (new string[] { Environment.NewLine }, StringSplitOptions.None);


                return lines;
            }


        }


    }
}
