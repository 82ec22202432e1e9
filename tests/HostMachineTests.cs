/*
 * Runs tutorial jobs from TutorialExpl, or single machines through d.Run, inside a fresh DataDir
 * per test. It then checks what they print to d.Output and the text files they leave behind,
 * reading those files by relative name from the current directory. Rows, Diagonal and Printed
 * parse the saved tables and printed lines. The last test chains capsules: a ranking feeds a
 * feature selector, whose output an external transformation applies to a second file.
 */
using System;
using System.IO;
using System.Linq;
using Brivodex;
using TutorialPrg;
using Xunit;

namespace Tests
{
	public class HostMachineTests
	{
		/// <summary>
		/// The rows of a PlainDTSaver file, split into fields, without the header.
		/// </summary>
		static string[][] Rows(string file)
		{
			return File.ReadAllLines(file).Skip(1).Select(l => l.Split(' ')).ToArray();
		}

		/// <summary>
		/// The share of instances on the diagonal of a saved confusion matrix.
		/// </summary>
		static double Diagonal(string file)
		{
			string[][] rows = Rows(file);
			return rows.Select((r, i) => DataDir.Number(r[i])).Sum() / rows.Sum(r => r.Take(rows.Length).Sum(DataDir.Number));
		}

		/// <summary>
		/// First throws if no line starts with the caption. Trim also strips a trailing '\r' from
		/// Windows line ends. "Accuracy:" is case-sensitive, so it does not match "Training set
		/// accuracy:".
		/// </summary>
		static double Printed(string output, string caption)
		{
			return DataDir.Number(output.Split('\n').First(l => l.StartsWith(caption)).Substring(caption.Length).Trim());
		}

		[Fact]
		public void DataPrint2PrintsBinCodesSpanningEachFeature()
		{
			using (DataDir d = new DataDir()) {
				TutorialExpl.DataPrint2(d.Project);
				// Only data rows are kept: exactly five fields, the last an iris class name.
				string[][] rows = d.Output.Split('\n').Select(l => l.Trim().Split(' ')).Where(r => r.Length == 5 && r[4].StartsWith("Iris-")).ToArray();
				Assert.Equal(45, rows.Length);
				// Every feature column must hold only codes 0 to 2, and both the lowest and the
				// highest code must occur at least once.
				for (int j = 0; j < 4; j++) {
					Assert.All(rows, r => Assert.Contains(r[j], new[] { "0", "1", "2" }));
					Assert.Contains(rows, r => r[j] == "0");
					Assert.Contains(rows, r => r[j] == "2");
				}
			}
		}

		[Fact]
		public void MachineTest1NNGetsItsTrainingDataRight()
		{
			using (DataDir d = new DataDir()) {
				TutorialExpl.MachineTest(d.Project);
				Assert.Equal(1, Diagonal("ConfMatrix.txt"));
				Assert.Equal(45, Rows("ClassLabels.txt").Length);
			}
		}

		[Fact]
		public void MachineTest2aMajority1NNGetsStandardizedIrisRight()
		{
			using (DataDir d = new DataDir()) {
				TutorialExpl.MachineTest2aMajority(d.Project);
				Assert.Equal(1, Diagonal("ConfMatrix.txt"));
			}
		}

		[Fact]
		public void MachineTestExtTransScalesBothFilesByTheTrainingFile()
		{
			using (DataDir d = new DataDir()) {
				TutorialExpl.MachineTestExtTrans(d.Project);
				// For columns 0, 3, 4 and 5, the standardized training column must have mean 0 and
				// population SD 1 (dividing by n, not n − 1).
				foreach (int j in new[] { 0, 3, 4, 5 }) {
					double[] v = Rows("trnDataStd.txt").Select(r => DataDir.Number(r[j])).ToArray();
					double mean = v.Average();
					Assert.Equal(0, mean, 4);
					Assert.Equal(1, Math.Sqrt(v.Sum(x => (x - mean) * (x - mean)) / v.Length), 4);
					// Skip(2) drops the names and kinds lines of the GM file. The first test
					// instance must be scaled by the training file's mean and SD, not its own.
					double[] raw = File.ReadAllLines("thyroid-trs.dat").Skip(2).Select(l => DataDir.Number(l.Split(' ')[j])).ToArray();
					double rawMean = raw.Average(), sd = Math.Sqrt(raw.Sum(x => (x - rawMean) * (x - rawMean)) / raw.Length);
					double test = DataDir.Number(File.ReadAllLines("thyroid-tes.dat")[2].Split(' ')[j]);
					Assert.Equal((test - rawMean) / sd, DataDir.Number(Rows("tstDataStd.txt")[0][j]), 4);
				}
				Assert.True(Diagonal("ConfMatrix.txt") > 0.8);
			}
		}

		[Fact]
		public void MachineTestTrainAndTestPrintsTheTestAccuracyTwice()
		{
			using (DataDir d = new DataDir()) {
				TutorialExpl.MachineTestTrainAndTest(d.Project, 3);
				double train = Printed(d.Output, "Training set accuracy:"), test = Printed(d.Output, "Test set accuracy:");
				Assert.InRange(train, 0, 1);
				Assert.InRange(test, 0, 1);
				// The bare "Accuracy:" line must repeat the test accuracy.
				Assert.Equal(test, Printed(d.Output, "Accuracy:"));
				// Ties each printed accuracy to the diagonal share of its saved matrix, to 10
				// digits.
				Assert.Equal(train, Diagonal("ConfMatrix-trn.txt"), 10);
				Assert.Equal(test, Diagonal("ConfMatrix-tst.txt"), 10);
			}
		}

		[Fact]
		public void MachineTestFeatSelKeepsTheRankedFeaturesInOrder()
		{
			using (DataDir d = new DataDir()) {
				TutorialExpl.MachineTestFeatSel(d.Project);
				// Ranking lines are the ones with exactly three tab-separated fields; field 1 is
				// the value and field 2 the feature name.
				string[][] ranks = d.Output.Split('\n').Skip(1).Select(l => l.Trim().Split('\t')).Where(r => r.Length == 3).ToArray();
				Assert.Equal(22, ranks.Length);
				Assert.Contains("Selection: 22", d.Output);
				string[] header = File.ReadAllLines("ccSelData.txt")[0].Split(' ');
				// The saved header must list the ranked names in rank order, followed by "class".
				Assert.Equal(ranks.Select(r => r[2]).Concat(new[] { "class" }), header);
				Assert.All(Rows("ccSelData.txt"), r => Assert.Equal(23, r.Length));
				double[] values = ranks.Select(r => DataDir.Number(r[1])).ToArray();
				Assert.True(values[0] > 0);
				// Zip pairs values[k+1] (First) with values[k] (Second), so the ranking values
				// must never increase.
				Assert.All(values.Skip(1).Zip(values), p => Assert.True(p.First <= p.Second));
			}
		}

		[Fact]
		public void MachineTestFeatSelKeepsEveryFeatureOfAShorterRanking()
		{
			using (DataDir d = new DataDir()) {
				// Every line, including the names and kinds, keeps only its last six fields, i.e.
				// five features and the class. The selection must then keep all five.
				File.WriteAllLines("mushroom.dat", File.ReadAllLines("mushroom.dat").Select(l => string.Join(" ", l.Split(' ').TakeLast(6))));
				TutorialExpl.MachineTestFeatSel(d.Project);
				Assert.All(Rows("ccSelData.txt"), r => Assert.Equal(6, r.Length));
			}
		}

		[Fact]
		public void DiscretizerTestSavesOnlyBinCodes()
		{
			using (DataDir d = new DataDir()) {
				TutorialExpl.DiscretizerTest(d.Project);
				// Only the four feature fields are checked; the class name is the fifth field.
				Assert.All(Rows("iris3k.txt"), r => Assert.All(r.Take(4), v => Assert.Contains(v, new[] { "0", "1", "2" })));
				Assert.True(Diagonal("ConfMatrix.txt") > 0.8);
			}
		}

		[Fact]
		public void MachineTest_SSVDTFitsItsTrainingDataAndPrintsTheTree()
		{
			using (DataDir d = new DataDir()) {
				TutorialExpl.MachineTest_SSVDT(d.Project);
				Assert.Equal(1, Printed(d.Output, "Training set accuracy:"));
				Assert.True(Printed(d.Output, "Test set accuracy:") > 0.8);
				// '\r' is removed so the tree header and its first indented "if" line match across
				// a bare "\n".
				Assert.Contains("The tree:\n  if ", d.Output.Replace("\r", ""));
				Assert.Contains("    class ", d.Output);
			}
		}

		[Fact]
		public void NaiveBayesSkipsAMissingValue()
		{
			using (DataDir d = new DataDir()) {
				d.MakeGaps("iris.dat");
				IDataTable loaded;
				IClassifier nb = (IClassifier)d.Run("Naive Bayesian Classifier", "iris.dat", out loaded).Machine.GetOutput("Classifier");
				float[] setosa = { 5.0f, 3.4f, 6f, 0.2f };
				// With feature 2 marked missing, 6 is ignored and the flower is classed as code 0
				// (the first class value). With nothing missing, that 6 must move it to another
				// class.
				Assert.Equal(0, nb.Classify(setosa, new[] { false, false, true, false }));
				Assert.NotEqual(0, nb.Classify(setosa, new bool[4]));
			}
		}

		[Fact]
		public void FeatureSelectorSelectsTheSameColumnsOfAnotherTable()
		{
			using (DataDir d = new DataDir()) {
				IDataTable train, test;
				// SelectionSize 3 limits the selector to the top three ranked features.
				Capsule rank = d.Run("F-Score ranking", "thyroid-trs.dat", out train, c => ((RankingFScoreConfig)c.Configuration).SelectionSize = 3);
				Capsule select = d.Run("Feature selector", "thyroid-trs.dat", out train, c => c.Inputs.BindCapsule("Feature Ranking", rank, "Feature Ranking"));
				Capsule apply = d.Run("External transformation", "thyroid-tes.dat", out test, c => c.Inputs.BindCapsule("Data transformer", select, "Feature Selector"));
				IFeatureRanking ranking = (IFeatureRanking)rank.Machine.GetOutput("Feature Ranking");
				IDataTable selected = (IDataTable)apply.Machine.GetOutput("Transformed data");
				bool[,] missing;
				float[,] all = DataDir.Cells(test, out missing), cells = DataDir.Cells(selected, out missing);
				Assert.Equal(3, selected.FeaturesCount);
				for (int a = 0; a < 3; a++) {
					// Selected column a must be test column ranking.FeatureId(a), both by name and
					// in every cell.
					Assert.Equal(test.FeaturesInfo[ranking.FeatureId(a)].Name, selected.FeaturesInfo[a].Name);
					for (int i = 0; i < test.InstanceCount; i++)
						Assert.Equal(all[i, ranking.FeatureId(a)], cells[i, a]);
				}
				// The first three ranking values must never increase.
				Assert.True(ranking.Value(0) >= ranking.Value(1) && ranking.Value(1) >= ranking.Value(2));
			}
		}
	}
}
