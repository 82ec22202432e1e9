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
		[Fact]
		public void DataPrintShowsEveryInstanceWithItsClass()
		{
			using (DataDir d = new DataDir()) {
				TutorialExpl.DataPrint(d.Project);
				string[] rows = d.Output.Split('\n').Where(l => l.Split(' ').Length == 5 && char.IsDigit(l[0])).ToArray();
				Assert.Equal(45, rows.Length);
				Assert.Equal("6.5 2.7 3.4 1.8 Iris-versicolor", rows[0]);
				Assert.Contains("Cecha: petal-length jest porządkowa.", d.Output);
				Assert.Contains("Liczba klas: 3\nKlasy: Iris-setosa Iris-versicolor Iris-virginica", d.Output);
			}
		}

		[Fact]
		public void GMFileKeepsValuesGapsAndCodesThroughSaveAndLoad()
		{
			using (DataDir d = new DataDir()) {
				IDataTable loaded, reloaded;
				d.Run("MDHopfield", "hepatitis.dat", out loaded);
				((DataTableWithTargets)loaded).SaveGMDFile("saved.dat");
				d.Run("MDHopfield", "saved.dat", out reloaded);
				bool[,] gaps, regaps;
				Assert.Equal(DataDir.Cells(loaded, out gaps), DataDir.Cells(reloaded, out regaps));
				Assert.Equal(gaps, regaps);
				Assert.Contains(true, gaps.Cast<bool>());
				Assert.Equal(((ITargets)loaded).Targets.FeatureEnumerator().Vector, ((ITargets)reloaded).Targets.FeatureEnumerator().Vector);
				Assert.Equal(File.ReadAllLines("hepatitis.dat").Take(2), File.ReadAllLines("saved.dat").Take(2));
			}
		}

		[Fact]
		public void StartFillsTheGapsAndMeasuresTheAccuracy()
		{
			using (DataDir d = new DataDir()) {
				TutorialExpl.MDBasic1Test(d.Project);
				Assert.Equal(1 + 40, File.ReadAllLines("ClassLabels.txt").Length);
				double accuracy = DataDir.Number(d.Output.Split('\n').Single(l => l.StartsWith("Accuracy: ")).Substring(10));
				Assert.InRange(accuracy, 0, 1);
			}
		}
	}
}
