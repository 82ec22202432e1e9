namespace Brivodex
{
		/// <summary>
		/// MachineAttribute specifies that this is a machine and gives its config type
		/// </summary>
		[Machine ("NaiveMethod", typeof (MDNaiveMethodConfig))]
		public class NaiveMethod : IMachine, IDataSetTransformer, IOutput, IBrivodex
		{
			IMachineBase modelBase;
			public void SetMachineBase (IMachineBase _modelBase)
			{
				modelBase = _modelBase;
			}
			
			FeatureStat[] fs;
			IDataTable filledDataTable;
		
			public IDataSet FilledDataTable {
				get {
					return filledDataTable;
				}
			}

			/// <summary>
			/// Feature statistics are read here, so Transform works only after Run has set them.
			/// </summary>
			public void Run (ref bool shouldTerminate)
			{
				IDataTable dataTable = modelBase.GetInput ("Dataset") as IDataTable;
				fs = dataTable.FeatureStatistics;
				filledDataTable = (IDataTable) Transform (dataTable);
			}
			
			
			public IDataSet Transform (IDataSet dataSet)
			{
				IDataTable dataTable = dataSet as IDataTable;
				// The style is read from the configuration on every call, so a reused transformer
				// follows the current setting.
				AnalyzeStyle analyzeStyle = ((MDNaiveMethodConfig)modelBase.ConfBase.Configuration).AnalyzeStyle;
				IDataTableBuilder builder = (IDataTableBuilder) dataTable.GetBuilder ();
				// The builder starts as a copy, and filling happens in its arrays, leaving the
				// input table unchanged.
				builder.CloneFrom (dataTable);
			
				double[] M;
				int count;
				float[,] values= builder.Values;
				bool[,] missings = builder.Missing;
				switch (analyzeStyle){
					case AnalyzeStyle.acrossVectors:
					{M = new double[dataTable.FeaturesInfo.Count]; // a vector M, each element is the mean of a feature 
					for (int j = 0; j < dataTable.FeaturesInfo.Count; j++) {
						M [j] = fs [j].mean;
					}
					for (int j = 0; j < dataTable.FeaturesInfo.Count; j++) {
						for (int i = 0; i < dataTable.InstanceCount; i++) {
							if (missings [i, j]) {
								values [i, j] = (float)M [j];
								// Clearing the flag marks the cell as present in the built table.
								missings [i, j] = false;
							}
						}
					}
					break;}
					case AnalyzeStyle.acrossFeatures:
					{M = new double[dataTable.InstanceCount]; // a vector M, each element is the mean of a instance
					
					for (int i= 0; i< dataTable.InstanceCount; i++) {
						M[i] = 0;
						count = 0;
						for (int j =0; j<dataTable.FeaturesInfo.Count; j++){
							if (!missings[i,j]){
								M[i] += values[i,j];
								count++;
							}
						}
						// A record with every feature missing has count zero, so its mean becomes
						// NaN; its cells are left missing below.
						M[i] /= count;
					}
					for (int j = 0; j < dataTable.FeaturesInfo.Count; j++) {
						for (int i = 0; i < dataTable.InstanceCount; i++) {
							if (missings [i, j] && !double.IsNaN (M [i])) {
								// Each gap takes the mean of the known values in its own record;
								// for known values 2 and 4 a gap gets 3.
								values [i, j] = (float)M [i];
								missings [i, j] = false;
							}
						}
					}
					break;}
				}
				
				return builder.Build ();
			}
		}
}
