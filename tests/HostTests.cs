/*
 * Checks tutorial jobs and host features: printing, GM file round trips, boxes built from
 * SchemeConfig, repeaters, cross-validation, McNemar tests and the results explorer. Each test
 * works in its own DataDir and reads d.Output or files by relative name. Field pulls one number
 * out of a printed record whose fields are separated by "; ".
 */
using System;
using System.IO;
using System.Linq;
using Brivodex;
using TutorialPrg;
using Xunit;

namespace Tests
{
	public class HostTests
	{
		/// <summary>
		/// The value after "label: " in a printed record.
		/// </summary>
		static double Field(string record, string label)
		{
			// Single requires exactly one field with this label. Substring skips the label plus ":
			// ". Example: "Mean: 0.9; Standard deviation: 0.05" with "Mean" gives 0.9.
			return DataDir.Number(record.Split("; ").Single(f => f.StartsWith(label + ": ")).Substring(label.Length + 2));
		}

		[Fact]
		public void DataPrintShowsEveryInstanceWithItsClass()
		{
			using (DataDir d = new DataDir()) {
				TutorialExpl.DataPrint(d.Project);
				// Data rows are lines of exactly five space-separated fields that start with a
				// digit.
				string[] rows = d.Output.Split('\n').Where(l => l.Split(' ').Length == 5 && char.IsDigit(l[0])).ToArray();
				Assert.Equal(45, rows.Length);
				Assert.Equal("6.5 2.7 3.4 1.8 Iris-versicolor", rows[0]);
				Assert.Contains("Cecha: petal-length jest porządkowa.", d.Output);
				// The class count and the class list must be joined by a bare "\n".
				Assert.Contains("Liczba klas: 3\nKlasy: Iris-setosa Iris-versicolor Iris-virginica", d.Output);
			}
		}

		[Fact]
		public void GMFileKeepsValuesGapsAndCodesThroughSaveAndLoad()
		{
			using (DataDir d = new DataDir()) {
				IDataTable loaded, reloaded;
				// hepatitis.dat is loaded through the MDHopfield capsule, saved as a GM file, and
				// loaded again the same way.
				d.Run("MDHopfield", "hepatitis.dat", out loaded);
				((DataTableWithTargets)loaded).SaveGMDFile("saved.dat");
				d.Run("MDHopfield", "saved.dat", out reloaded);
				bool[,] gaps, regaps;
				Assert.Equal(DataDir.Cells(loaded, out gaps), DataDir.Cells(reloaded, out regaps));
				Assert.Equal(gaps, regaps);
				// Requires at least one gap, so the "?" path of saving and loading is actually
				// exercised.
				Assert.Contains(true, gaps.Cast<bool>());
				Assert.Equal(((ITargets)loaded).Targets.FeatureEnumerator().Vector, ((ITargets)reloaded).Targets.FeatureEnumerator().Vector);
				// The names and kinds lines written must match the source file's first two lines
				// text for text.
				Assert.Equal(File.ReadAllLines("hepatitis.dat").Take(2), File.ReadAllLines("saved.dat").Take(2));
			}
		}

		[Fact]
		public void StartFillsTheGapsAndMeasuresTheAccuracy()
		{
			using (DataDir d = new DataDir()) {
				TutorialExpl.MDBasic1Test(d.Project);
				// One header line plus 40 label lines.
				Assert.Equal(1 + 40, File.ReadAllLines("ClassLabels.txt").Length);
				// Substring(10) skips "Accuracy: ".
				double accuracy = DataDir.Number(d.Output.Split('\n').Single(l => l.StartsWith("Accuracy: ")).Substring(10));
				Assert.InRange(accuracy, 0, 1);
			}
		}

		/// <summary>
		/// 1NN tested on the data it learned from (no two iris rows alike) labels every instance right.
		/// </summary>
		static void AssertIrisSelfTest()
		{
			// Skip(1) drops the header. On each label line, the true and predicted class fields
			// must match.
			Assert.All(File.ReadAllLines("ClassLabels.txt").Skip(1), l => Assert.Equal(l.Split(' ')[0], l.Split(' ')[1]));
			// All 45 instances must sit on the diagonal, 15 per class, with the class name closing
			// each row.
			Assert.Equal(new[] { "Iris-setosa Iris-versicolor Iris-virginica class", "15 0 0 Iris-setosa", "0 15 0 Iris-versicolor",
				"0 0 15 Iris-virginica" }, File.ReadAllLines("ConfMatrix.txt"));
		}

		[Fact]
		public void BoxesHandParentInputsDownTwoLevels()
		{
			using (DataDir d = new DataDir()) {
				TutorialExpl.MachineTest3TwoBoxInBox(d.Project);
				AssertIrisSelfTest();
			}
		}

		[Fact]
		public void BoxInBoxBindsSiblingsAndHandsOutputsUp()
		{
			using (DataDir d = new DataDir()) {
				TutorialExpl.MachineTest3BoxInBox(d.Project);
				AssertIrisSelfTest();
			}
		}

		/// <summary>
		/// The keys that siblings bind to decide the order, not the order of Add.
		/// </summary>
		[Fact]
		public void BoxRunsASubconfigurationAfterTheSiblingItBindsTo()
		{
			using (DataDir d = new DataDir()) {
				ConfigBase data = d.Project.GetConfiguration("GM data loader");
				((DataLoaderConfig)data.Configuration).InputFileName = "iris.dat";
				ConfigBase nn = d.Project.GetConfiguration("1NN");
				// Key 2 is the loader: 1NN trains on its Dataset.
				nn.Inputs.BindSiblingConfig("Dataset", 2, "Dataset");
				ConfigBase test = d.Project.GetConfiguration("Classification test");
				test.Inputs.BindSiblingConfig("Dataset", 2, "Dataset");
				// The test (key 1) binds to both the loader (2) and 1NN (0). Adding it first
				// therefore puts it ahead of both siblings it depends on.
				test.Inputs.BindSiblingConfig("Classifier", 0, "Classifier");
				SchemeConfig scheme = new SchemeConfig();
				scheme.DeclareOutput("Class labels", typeof(IDataTable));
				scheme.Subconfigurations.Add(1, test);
				scheme.Subconfigurations.Add(0, nn);
				scheme.Subconfigurations.Add(2, data);
				// The box's own output is the test sibling's "Class labels".
				scheme.DeclareOutputBinding("Class labels", 1, "Class labels");
				Capsule box = d.Project.Create(d.Project.GetConfiguration(scheme));
				Assert.Equal(45, ((IDataTable)box.Machine.GetOutput("Class labels")).InstanceCount);
			}
		}

		[Fact]
		public void RepeaterGivesAnAccuracyPerFoldAndTheQueryGroupsThem()
		{
			using (DataDir d = new DataDir()) {
				TutorialExpl.MachineTest_Repeater(d.Project);
				// The first line holds 100 accuracies, one per fold of every repetition.
				// Index-from-end (^n) then reads the last four non-empty lines.
				string[] lines = d.Output.Split('\n', StringSplitOptions.RemoveEmptyEntries);
				Assert.Equal(100, lines[0].Split(' ').Length);
				Assert.All(lines[0].Split(' '), a => Assert.InRange(DataDir.Number(a), 0, 1));
				Assert.Equal(Enumerable.Range(0, 10).Select(r => "Repetition = " + r + ":"),
					lines.Where(l => l.StartsWith("Repetition = ")).Take(10));
				// The fourth line from the end is the record with Mean and Standard deviation. The
				// three lines after it are derived from that record and checked to 9 digits: mean
				// − sd, then 100·(mean − sd), then (1 − mean)·100.
				double mean = Field(lines[^4], "Mean"), sd = Field(lines[^4], "Standard deviation");
				Assert.Equal(mean - sd, DataDir.Number(lines[^3]), 9);
				Assert.Equal(100 * (mean - sd), DataDir.Number(lines[^2]), 9);
				Assert.Equal((1 - mean) * 100, DataDir.Number(lines[^1]), 9);
			}
		}

		[Fact]
		public void CrossValidationCommentsSensitivityAndSpecificity()
		{
			using (DataDir d = new DataDir()) {
				TutorialExpl.MachineTest_CV2(d.Project);
				string[] lines = d.Output.Split('\n');
				Assert.Equal(100, lines.Count(l => l.StartsWith("Accuracy: ")));
				// Substring(12) skips "Sensitivity " and, two lines on, "Specificity ", both 12
				// characters long.
				Assert.InRange(DataDir.Number(lines.Single(l => l.StartsWith("Sensitivity ")).Substring(12)), 0.6, 1);
				Assert.InRange(DataDir.Number(lines.Single(l => l.StartsWith("Specificity ")).Substring(12)), 0.6, 1);
			}
		}

		[Fact]
		public void McNemarPairsEveryInstanceOfEveryRepetition()
		{
			using (DataDir d = new DataDir()) {
				TutorialExpl.McNemar_from_CV_with_KNN_and_NB(d.Project);
				string record = d.Output.Split('\n')[1];
				double b = Field(record, "First right only"), c = Field(record, "Second right only");
				// The four counts must add up to 10 × 40 paired predictions.
				Assert.Equal(10 * 40, Field(record, "Both right") + b + c + Field(record, "Both wrong"));
				// Chi-square with continuity correction, (|b − c| − 1)² / (b + c). Example: b =
				// 12, c = 5 gives 36 / 17 ≈ 2.118.
				Assert.Equal(Math.Pow(Math.Abs(b - c) - 1, 2) / (b + c), Field(record, "Chi-square"), 9);
				Assert.InRange(Field(record, "p-value"), 0, 1);
			}
		}

		[Fact]
		public void SingleMcNemarPairsKNNWithNaiveBayes()
		{
			using (DataDir d = new DataDir()) {
				TutorialExpl.McNemar_Of_single_KNN_and_NB(d.Project);
				IDataTable training, test;
				// Rebuilds a Naive Bayes run on the same files. Its "Correctness" series text must
				// appear verbatim after "s1:" in the tutorial's output.
				Capsule nb = d.Run("Naive Bayesian Classifier", "thyroid-trs.dat", out training);
				Capsule run = d.Run("Classification test", "thyroid-tes.dat", out test, ct => {
					ct.Inputs.BindCapsule("Classifier", nb, "Classifier");
					ct.DeclareCommentator(new Brivodex.Query.CorrectnessCommentator());
				});
				Assert.Contains("s1:\n" + run.Machine.ResultsRepository.GetAsSeries("Correctness").ToStringAllSeries() + "\n", d.Output);
			}
		}

		[Fact]
		public void ResultsExplorerGroupsAccuraciesByRepetitionAndByFold()
		{
			using (DataDir d = new DataDir()) {
				TutorialExpl.MachineTest_CVwithResultsExplorer(d.Project);
				// Both groupings must be printed: by repetition and by fold, up to fold 9.
				Assert.Contains("Accuracies in subsequent CVs Repetition = 0:", d.Output);
				Assert.Contains("Accuracies in subsequent folds of all CVs Fold = 0:", d.Output);
				Assert.Contains("\nFold = 9:", d.Output);
			}
		}
	}
}
