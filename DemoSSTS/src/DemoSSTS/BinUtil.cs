using System.IO;
using System.Xml.Serialization;
using DemoSSTS;

namespace DemoSSTS {
    /// <summary>
    /// A collectio of utility functions for bin manipulation
    /// </summary>
    public class BinUtil
    {
        /// <summary>
        /// Creates an insatance of the Configuration class that contains a certain number of Bins
        /// </summary>
        /// <param name="ICONF0">
        /// configuration to be initialized
        /// </param>
        /// <param name="numBins">
        /// number of bins to create
        /// </param>
        public static void CreateBins(Configuration ICONF0, int numBins)
        {
            // create bins
            DemoSSTS.ConfigurationBinsBin[] tempBin = new DemoSSTS.ConfigurationBinsBin[numBins];
            for (int i = 0; i < numBins; i++) {
                tempBin[i] = new DemoSSTS.ConfigurationBinsBin();
                tempBin[i].Enabled = false;
                tempBin[i].EnabledSpecified = false;
                tempBin[i].HighLimit = "";
                tempBin[i].SamplingInterval = "";
                tempBin[i].StoreSample = false;
                tempBin[i].StoreSampleSpecified = false;
                tempBin[i].Threshold = "";
            }
            //----------Add bins
            ICONF0.Items[3] = new ConfigurationBins();
            ((DemoSSTS.ConfigurationBins)ICONF0.Items[3]).Bin = tempBin;
        }

        /// <summary>
        /// Creates a configuration with 16 bins
        /// </summary>
        /// <param name="FILENAME">
        /// Name of the XML file
        /// </param>
       public static void StoreXmlBins(string FILENAME)
        {
            Configuration ICONF0 = new Configuration();
            CreateBins(ICONF0, 16);
            using (FileStream file = new FileStream(FILENAME, FileMode.Create))
                new XmlSerializer(typeof(Configuration)).Serialize(file, ICONF0);
        }
        

        public static void LoadBins(string FILENAME){

        }


    }

}
