namespace DemoSSTS
{
	class BinUtil
	{
		public static void CreateBins(Configuration conf, int num_bin)
		{
			// Replaces any existing Items; the fixed slot order is general, Arrhenius, mean
			// kinetics, bins, and later casts depend on it.
			conf.Items = new object[4];
			conf.Items[0] = new ConfigurationGeneralConf();
			conf.Items[1] = new ConfigurationArrhenius();
			conf.Items[2] = new ConfigurationMeanKinetics();
			conf.Items[3] = new ConfigurationBins();
			((ConfigurationBins)conf.Items[3]).Bin = new ConfigurationBinsBin[num_bin];
			ConfigurationBinsBin[] bin = ((ConfigurationBins)conf.Items[3]).Bin;
			// Array creation leaves null entries, so each bin is filled explicitly; num_bin of
			// zero gives an empty bin array.
			for (int i = 0; i < num_bin; ++i)
			{
				bin[i] = new ConfigurationBinsBin();
			}
		}
	}
}
