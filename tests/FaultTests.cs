using System;
using System.Globalization;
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
				Assert.All(after.Cast<float>(), v => Assert.True(float.IsFinite(v) && Math.Abs(v) < 50, v.ToString()));
			}
		}

		/// <summary>
		/// Sepal width is 20 less twice the sepal length and petal width the sum of the lengths,
		/// each up to 0.05 off; one cell a row is blanked in the first 15 rows (columns 0, 1 and 3
		/// in turn).
		/// Every gap must be filled close to the value it hid, which the other columns tell.
		/// </summary>
		[Theory]
		[InlineData("MDExpectationMaximization", 0.2)]
		[InlineData("MDDataAugmentation", 1.0)]
		public void FillersFollowTheRelationBetweenFeatures(string machine, double bound)
		{
			using (DataDir d = new DataDir()) {
				Random r = new Random(7);
				int[] blanked = { 0, 1, 3 };
				double[][] rows = Enumerable.Range(0, 30).Select(i => {
					double sl = 1 + 8 * r.NextDouble(), pl = 1 + 5 * r.NextDouble();
					return new[] { sl, 20 - 2 * sl + 0.1 * r.NextDouble() - 0.05, pl, sl + pl + 0.1 * r.NextDouble() - 0.05 };
				}).ToArray();
				File.WriteAllLines("related.dat", new[] { "sepal-length sepal-width petal-length petal-width class", "o o o o a" }
					.Concat(rows.Select((v, i) => string.Join(" ", v.Select((x, j) => i < 15 && j == blanked[i % 3] ? "?"
						: x.ToString("F3", CultureInfo.InvariantCulture))) + " a")));
				IDataTable loaded;
				bool[,] missing;
				float[,] after = DataDir.Cells((IDataTable)d.Run(machine, "related.dat", out loaded).Machine.GetOutput("Dataset"), out missing);
				for (int i = 0; i < 15; i++) {
					int j = blanked[i % 3];
					Assert.True(Math.Abs(after[i, j] - rows[i][j]) < bound, machine + " row " + i + ": " + after[i, j] + " for " + rows[i][j]);
				}
			}
		}

		/// <summary>
		/// Neighbours valued 2 and 4 at squared distances 1 and 4 weigh 1 and 0.25; a neighbour at
		/// distance 0 takes all the weight.
		/// </summary>
		[Theory]
		[InlineData("1 2 x", 2.4f)]
		[InlineData("0 2 x", 2f)]
		public void WeightedkNNFillsTheWeightedMeanOfTheNeighbours(string nearest, float filled)
		{
			using (DataDir d = new DataDir()) {
				File.WriteAllLines("three.dat", new[] { "a b class", "o o x", "0 ? x", nearest, "2 4 x" });
				IDataTable loaded;
				Capsule capsule = d.Run("MDkNN", "three.dat", out loaded, c => {
					((MDkNNConfig)c.Configuration).count = 2;
					((MDkNNConfig)c.Configuration).distanceWeight = true;
				});
				bool[,] missing;
				float[,] after = DataDir.Cells((IDataTable)capsule.Machine.GetOutput("Dataset"), out missing);
				Assert.Equal(filled, after[0, 1], 5);
			}
		}

		/// <summary>
		/// Row 0 is nearest to row 3, which lacks c too, then to row 1 once its missing b is left out
		/// of the distance (4), then to row 2 (9). With count 8 all rows that hold c are used.
		/// </summary>
		[Theory]
		[InlineData(1, 1f)]
		[InlineData(8, 1.5f)]
		public void kNNTakesOnlyNeighboursThatHoldTheFeature(int count, float filled)
		{
			using (DataDir d = new DataDir()) {
				File.WriteAllLines("four.dat", new[] { "a b c class", "o o o x", "0 5 ? x", "2 ? 1 x", "3 5 2 x", "1 5 ? x" });
				IDataTable loaded;
				Capsule capsule = d.Run("MDkNN", "four.dat", out loaded, c => ((MDkNNConfig)c.Configuration).count = count);
				bool[,] missing;
				float[,] after = DataDir.Cells((IDataTable)capsule.Machine.GetOutput("Dataset"), out missing);
				Assert.Equal(filled, after[0, 2], 5);
			}
		}

		[Fact]
		public void ConfigurationClonesKeepTheirSettings()
		{
			MDkNNConfig knn = new MDkNNConfig { count = 3, distanceWeight = true };
			MDMissingGenConfig gen = new MDMissingGenConfig { LossRate = 30 };
			MDNaiveMethodConfig naive = new MDNaiveMethodConfig { AnalyzeStyle = AnalyzeStyle.acrossFeatures };
			MDkNNConfig knnClone = (MDkNNConfig)knn.Clone();
			Assert.Equal(3, knnClone.count);
			Assert.True(knnClone.distanceWeight);
			Assert.Equal(30, ((MDMissingGenConfig)gen.Clone()).LossRate);
			Assert.Equal(AnalyzeStyle.acrossFeatures, ((MDNaiveMethodConfig)naive.Clone()).AnalyzeStyle);
		}
	}
}
