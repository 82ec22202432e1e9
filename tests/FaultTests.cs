using System.IO;
using System.Linq;
using Brivodex;
using Xunit;

namespace Tests
{
	public class FaultTests
	{
		[Fact]
		public void DataAugmentationFillsRowsWithSeveralGapsWithFiniteValues()
		{
			using (DataDir d = new DataDir()) {
				IDataTable loaded;
				Capsule capsule = d.Run("MDDataAugmentation", "breast-cancer-test70.dat", out loaded);
				bool[,] missing;
				float[,] after = DataDir.Cells((IDataTable)capsule.Machine.GetOutput("Dataset"), out missing);
				Assert.All(after.Cast<float>(), v => Assert.True(float.IsFinite(v)));
			}
		}

		/// <summary>
		/// Neighbours valued 2 and 4 at squared distances 1 and 4 weigh 1 and 0.25.
		/// </summary>
		[Fact]
		public void WeightedkNNFillsTheWeightedMeanOfTheNeighbours()
		{
			using (DataDir d = new DataDir()) {
				File.WriteAllLines("three.dat", new[] { "a b class", "o o x", "0 ? x", "1 2 x", "2 4 x" });
				IDataTable loaded;
				Capsule capsule = d.Run("MDkNN", "three.dat", out loaded, c => {
					((MDkNNConfig)c.Configuration).count = 2;
					((MDkNNConfig)c.Configuration).distanceWeight = true;
				});
				bool[,] missing;
				float[,] after = DataDir.Cells((IDataTable)capsule.Machine.GetOutput("Dataset"), out missing);
				Assert.Equal(2.4f, after[0, 1], 5);
			}
		}
	}
}
