/*
 * Checks the missing-data machines and tutorial jobs. The gap generator must write tables with a
 * set share of "?". Fillers must leave no gap and keep every observed cell. The naive method must
 * fill with column or row means. MDHopfield must print the table with its means, and the machine
 * listing must show the MD machines' inputs and outputs. Tables are compared cell by cell through
 * DataDir.Cells, which also returns the gap flags.
 */
using System;
using System.IO;
using System.Linq;
using Brivodex;
using TutorialPrg;
using Xunit;

namespace Tests
{
	public class MissingDataTests
	{
		[Fact]
		public void MDMissingGen1TestWritesFourTablesWithTheirShareOfGaps()
		{
			using (DataDir d = new DataDir()) {
				TutorialExpl.MDMissingGen1Test(d.Project);
				foreach (int rate in new[] { 10, 30, 50, 70 }) {
					string[] lines = File.ReadAllLines("breast-cancer-test" + rate + ".dat");
					// The names and kinds lines must be copied from the source file unchanged.
					Assert.Equal(File.ReadAllLines("breast-cancer-test.dat").Take(2), lines.Take(2));
					// Integer arithmetic over 40 rows × 9 features: rate 10 gives 36 "?", 30 gives
					// 108, 50 gives 180 and 70 gives 252.
					Assert.Equal(40 * 9 * rate / 100, lines.Skip(2).Sum(l => l.Split(' ').Count(v => v == "?")));
				}
			}
		}

		/// <summary>
		/// The tutorial's job runs on iris.dat with gaps, and the machine's "Dataset" output leaves no
		/// cell missing or unfinished and keeps every observed one.
		/// </summary>
		[Theory]
		[InlineData("MDkNN1Test", "MDkNN")]
		[InlineData("MDEM1Test", "MDExpectationMaximization")]
		[InlineData("MDDA1Test", "MDDataAugmentation")]
		public void FillerJobsFillEveryGap(string job, string machine)
		{
			using (DataDir d = new DataDir()) {
				d.MakeGaps("iris.dat");
				// Reflection calls the public static job method by name. Any exception it throws
				// arrives wrapped in TargetInvocationException.
				typeof(TutorialExpl).GetMethod(job).Invoke(null, new object[] { d.Project });
				Assert.Contains("Path: iris.dat", d.Output);
				IDataTable loaded;
				// Runs the machine on the same gapped file so its "Dataset" output can be compared
				// with the loaded table.
				Capsule capsule = d.Run(machine, "iris.dat", out loaded);
				bool[,] gaps, missing;
				float[,] before = DataDir.Cells(loaded, out gaps);
				float[,] after = DataDir.Cells((IDataTable)capsule.Machine.GetOutput("Dataset"), out missing);
				Assert.Contains(true, gaps.Cast<bool>());
				Assert.DoesNotContain(true, missing.Cast<bool>());
				// float.IsFinite rejects NaN and both infinities.
				Assert.All(after.Cast<float>(), v => Assert.True(float.IsFinite(v)));
				for (int i = 0; i < loaded.InstanceCount; i++)
					for (int j = 0; j < loaded.FeaturesCount; j++)
						if (!gaps[i, j])
							Assert.Equal(before[i, j], after[i, j]);
			}
		}

		[Theory]
		[InlineData(AnalyzeStyle.acrossVectors)]
		[InlineData(AnalyzeStyle.acrossFeatures)]
		public void NaiveMethodFillsFeatureOrInstanceMeans(AnalyzeStyle style)
		{
			using (DataDir d = new DataDir()) {
				d.MakeGaps("iris.dat");
				IDataTable loaded;
				Capsule capsule = d.Run("NaiveMethod", "iris.dat", out loaded, c => ((MDNaiveMethodConfig)c.Configuration).AnalyzeStyle = style);
				bool[,] gaps, missing;
				float[,] before = DataDir.Cells(loaded, out gaps);
				float[,] after = DataDir.Cells((IDataTable)capsule.Machine.GetOutput("Dataset"), out missing);
				for (int i = 0; i < loaded.InstanceCount; i++)
					for (int j = 0; j < loaded.FeaturesCount; j++) {
						// Present indices run down column j for acrossVectors and along row i for
						// acrossFeatures. Average throws if none is present.
						int[] present = Enumerable.Range(0, style == AnalyzeStyle.acrossVectors ? loaded.InstanceCount : loaded.FeaturesCount)
							.Where(k => style == AnalyzeStyle.acrossVectors ? !gaps[k, j] : !gaps[i, k]).ToArray();
						double mean = present.Average(k => style == AnalyzeStyle.acrossVectors ? before[k, j] : before[i, k]);
						Assert.False(missing[i, j]);
						// A gap must hold that mean, e.g. 5, ?, 7 down a column gives 6. An
						// observed cell must stay as it was; both are checked to 4 digits.
						Assert.Equal(gaps[i, j] ? mean : before[i, j], after[i, j], 4);
					}
			}
		}

		[Fact]
		public void MDBasicClass1TestPrintsTheTableFilledWithFeatureMeans()
		{
			using (DataDir d = new DataDir()) {
				d.MakeGaps("iris.dat");
				TutorialExpl.MDBasicClass1Test(d.Project);
				// Keeps lines of exactly four non-empty fields: 45 rows plus a final line of
				// means.
				string[] rows = d.Output.Split('\n').Where(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries).Length == 4).ToArray();
				Assert.Equal(45 + 1, rows.Length);
				string[] means = rows.Last().Split(' ', StringSplitOptions.RemoveEmptyEntries);
				// Some row must begin with the first mean, as a filled cell would.
				Assert.Contains(rows, r => r.StartsWith(means[0] + " "));
				IDataTable loaded;
				bool[,] missing;
				float[,] filled = DataDir.Cells((IDataTable)d.Run("NaiveMethodClass", "iris.dat", out loaded).Machine.GetOutput("DataSet"), out missing);
				Assert.DoesNotContain(true, missing.Cast<bool>());
				// Cell [0, 0] must equal feature 0's mean over present values, rounded to float.
				Assert.Equal((float)loaded.FeatureStatistics[0].mean, filled[0, 0]);
			}
		}

		[Fact]
		public void MDHopfieldPrintsTheTableAndItsMeans()
		{
			using (DataDir d = new DataDir()) {
				IDataTable loaded;
				Capsule capsule = d.Run("MDHopfield", "hepatitis.dat", out loaded);
				string[] lines = d.Output.Split('\n');
				// One printed line per instance plus one line of means.
				Assert.Equal(loaded.InstanceCount + 1, lines.Length);
				// Compared with the mean's default ToString, which uses the current culture.
				Assert.Equal(loaded.FeatureStatistics[0].mean.ToString(), lines.Last().Split(' ')[0]);
				bool[,] gaps, missing;
				// The machine's output must match the input in both values and gaps.
				Assert.Equal(DataDir.Cells(loaded, out gaps), DataDir.Cells((IDataTable)capsule.Machine.GetOutput("DataSet"), out missing));
				Assert.Equal(gaps, missing);
			}
		}

		[Fact]
		public void ShowAvailableMachinesListsHostAndMissingDataMachines()
		{
			using (DataDir d = new DataDir()) {
				TutorialExpl.ShowAvailableMachines(d.Project, true, true);
				// Matches the exact listing text, including tab indents and "Name : Type" lines.
				Assert.Contains("MDkNN\n\tMachine type: MDkNN\n\tConfig type: MDkNNConfig\n\tInputs:\n\t\tDataset : IDataTable\n"
					+ "\tOutputs:\n\t\tMissingDataFiller : IDataSetTransformer\n\t\tDataset : IDataTable\n", d.Output);
				Assert.Contains("GM data loader\n\tMachine type: GMDataLoader\n\tConfig type: DataLoaderConfig\n\tInputs:\n\t\tnone\n", d.Output);
			}
		}
	}
}
