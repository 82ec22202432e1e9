/*
 * Fills the missing cells of a data table with per-feature means and prints diagnostics along the
 * way. The config declares a Dataset input and a single "DataSet" output tied to FilledDataTable,
 * with no MissingDataFiller output. Run fetches the input table, stores its FeatureStatistics in
 * fs and passes the table to Transform. Transform reads fs, so Run must set it first.
 */
using System;

namespace Brivodex
{
	public class MDNaiveMethodClassConfig : IConfiguration, System.ICloneable
	{
		 
		public void Configure (ConfigBuilder confBuilder)
		{
			confBuilder.DeclareInput ("Dataset", new System.Type[] {typeof (IDataTable)}, false);
			confBuilder.DeclareOutput ("DataSet", "FilledDataTable",
			                           new System.Type[] {typeof (IDataTable)});
		}

		public object Clone ()
		{
			return new MDNaiveMethodClassConfig ();
		}
		#region Private fields
		
		#endregion
	}
	/// <summary>
	/// Shows the Features in a normal way
	/// </summary>
	[Machine ("NaiveMethodClass", typeof (MDNaiveMethodClassConfig))]
	public class NaiveMethodClass : IMachine, IDataSetTransformer, IOutput, IBrivodex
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

		public void Run (ref bool shouldTerminate)
		{	
			IDataTable dataTable = modelBase.GetInput ("Dataset") as IDataTable;
			fs = dataTable.FeatureStatistics;
			// The built table is kept for the "DataSet" output.
			filledDataTable = (IDataTable) Transform (dataTable);
		}

		public IDataSet Transform (IDataSet dataSet)
		{
			IDataTable dataTable = dataSet as IDataTable ;
			IDataTableBuilder builder = (IDataTableBuilder) dataTable.GetBuilder ();
			
			// Cells are edited in the builder's Values and Missing arrays, and Build then produces
			// the returned table.
			builder.CloneFrom (dataTable);
			IFeaturesInfo fi = dataTable.FeaturesInfo;
			for (int k= 0; k<dataTable.FeaturesInfo.Count; k++)
			Console.WriteLine (fi[k].Name+"\n");
			
			float[,] values= builder.Values;
			bool[,] missings = builder.Missing;
			int i,j;
			
			Console.WriteLine("Vectors");
			// Copying the means from fs makes every gap in a column get the same value. For
			// example, if feature 2 has mean 3.5, each missing cell in column 2 becomes 3.5f.
			double[] M = new double[dataTable.FeaturesInfo.Count];// a vector M, each element is the mean of a feature 
			for (j= 0; j<dataTable.FeaturesInfo.Count; j++){
				M[j] = fs[j].mean;
			}
			for (j= 0; j<dataTable.FeaturesInfo.Count; j++) {
				for (i = 0; i < dataTable.InstanceCount; i++){
					if (missings[i,j])
					{
						values[i,j] = (float)M[j];		
						// Clearing the flag marks the filled cell as present in the built table.
						missings[i,j] = false;
					}
				}
			}
			
			// Prints the filled matrix one record per line, then the means on one line with no
			// trailing newline.
			for (i = 0; i < dataTable.InstanceCount; i++){
				for (int ii =0;ii<dataTable.FeaturesInfo.Count;ii++)
					Console.Write(values[i,ii]+" ");
				Console.WriteLine();	
			}
			for (int m= 0; m<dataTable.FeaturesInfo.Count; m++)
				Console.Write(fs[m].mean+" ");
			
			
			return builder.Build ();
		}
	#region Private fields
		#endregion
	}
}
