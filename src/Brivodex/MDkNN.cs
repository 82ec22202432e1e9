using System;
using System.Collections.Generic;

namespace Brivodex
{
	/// <summary>
	/// Configuration for nearest-neighbour filling; count is the number of neighbours used and
	/// defaults to 8.
	/// </summary>
	public class MDkNNConfig : IConfiguration, System.ICloneable
	{
		public bool distanceWeight {
			get { return mDistanceWeight ; }
			set { mDistanceWeight = value;}
		}
		
		public int count {
			get { return mCount ; }
			set { mCount = value;}
		}
		 

		public void Configure (ConfigBuilder confBuilder)
		{
			confBuilder.DeclareInput ("Dataset", new System.Type[] {typeof (IDataTable)}, false);
			
			confBuilder.DeclareOutput ("MissingDataFiller", null,
			                           new System.Type[] {typeof (IDataSetTransformer)});
			
			confBuilder.DeclareOutput ("Dataset", "FilledDataTable",
			                           new System.Type[] {typeof (IDataTable)});
			
		}

		/// <summary>
		/// The clone carries the current count and weighting.
		/// </summary>
		public object Clone ()
		{
			MDkNNConfig t = new MDkNNConfig ();
			t.mDistanceWeight = mDistanceWeight;
			t.mCount = mCount;
			return t;
		}
		#region Private fields
		bool mDistanceWeight = false;
		int mCount = 8;
		#endregion
	}

	[Machine ("MDkNN", typeof (MDkNNConfig))]
	public class MDkNN : IMachine, IDataSetTransformer, IOutput, IBrivodex
	{
		IMachineBase modelBase;
		FeatureStat[] fs;
		int neighbourCount;
		bool distanceWeight;
		
		List<entryDistance> distList = new List<entryDistance> ();
		public class entryDistance
		{
			public int mEntry;
			public float mDistance;
			public float mWeight; 
			public entryDistance (int entry, float distance, float weight)
			{
				mEntry = entry;
				mDistance = distance;
				mWeight = weight;
			}
		}
		float[,] values;
		bool[,] missings;

		IDataTable dataTable;
		IDataTable filledDataTable;

		public void SetMachineBase (IMachineBase _modelBase)
		{
			modelBase = _modelBase;
		}

		public IDataSet FilledDataTable {
			get {
				return filledDataTable;
			}
		}

		public void Run (ref bool shouldTerminate)
		{
			IDataTable dataTable = modelBase.GetInput ("Dataset") as IDataTable;
			fs = dataTable.FeatureStatistics;
			filledDataTable = (IDataTable) Transform (dataTable);
		}
	
		/// <summary>
		/// Builds neighbours for record entry among the other records that hold the given feature,
		/// sorted nearest first. The squared Euclidean distance leaves out that feature and every
		/// feature missing in either record.
		/// </summary>
		public void fillDistanceTableFor (int entry, int feature)
		{
			distList.Clear ();
			for (int i = 0; i < dataTable.InstanceCount; i++) {
				float distance = 0.0F;
				if (i != entry && !missings [i, feature]) {
					for (int j = 0; j < dataTable.FeaturesInfo.Count; j++) {
						if (j != feature && !missings [i, j] && !missings [entry, j])
							distance += (values [i, j] - values [entry, j]) * (values [i, j] - values [entry, j]);
					}
					// With weighting on, a zero distance counts as 1e-30, so an identical record
					// outweighs the rest and the weight stays finite.
					distList.Add (new entryDistance (i, distance, distanceWeight ? 1.0F / Math.Max (distance, 1e-30F) : 1.0F));
				}
			}
			distList.Sort (delegate(entryDistance e1, entryDistance e2) {
				return e1.mDistance.CompareTo (e2.mDistance);
			});
		}	
		
		public IDataSet Transform (IDataSet dataSet)
		{
			dataTable = dataSet as IDataTable ;
			distanceWeight = ((MDkNNConfig)modelBase.ConfBase.Configuration).distanceWeight;
			neighbourCount = ((MDkNNConfig)modelBase.ConfBase.Configuration).count;
			IDataTableBuilder builder = (IDataTableBuilder) dataTable.GetBuilder ();
			builder.CloneFrom (dataTable);
			values= builder.Values;
			missings = builder.Missing;
			
			for (int i = 0; i < dataTable.InstanceCount; i++){
				for (int j = 0; j < dataTable.FeaturesInfo.Count; j++){
					if (missings[i,j] == true)
					{	
						fillDistanceTableFor (i, j);		
						float v = 0.0F;
						float weights = 0.0F;
						Console.WriteLine("The following "+neighbourCount+"instances are closed");
						// Where fewer than count other records hold the feature, all of them are used.
						for (int ii =0;ii<neighbourCount && ii<distList.Count; ii++){
							Console.WriteLine("distList["+ii+"] = "+distList[ii].mEntry);
							// Cells filled earlier in this pass already hold estimates and may
							// serve as neighbour values.
							v += values[distList[ii].mEntry,j]*distList[ii].mWeight;
							weights += distList[ii].mWeight;
						}
						// Dividing by the sum of the weights gives the weighted mean; with
						// weighting off every weight is 1, so this is the plain mean.
						v /=weights;
						values[i,j] = v;
						missings[i,j] = false;
					}	
				}
			}
			return builder.Build ();
		}
	}
}
