// Stand-in for the host framework: the nearest-neighbour and naive Bayesian classifiers,
// "Classification test" and "External transformation".
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brivodex
{
	/// <summary>
	/// Dataset in, the machine itself out as the classifier.
	/// </summary>
	public class ClassifierConfig : HostConfig
	{
		public override void Configure(ConfigBuilder confBuilder)
		{
			confBuilder.DeclareInput("Dataset", new Type[] { typeof(IDataTable) }, false);
			confBuilder.DeclareOutput("Classifier", null, new Type[] { typeof(IClassifier) });
		}
	}

	public class kNNConfig : ClassifierConfig
	{
		public int K { get; set; } = 1;
	}

	/// <summary>
	/// Majority vote of the K nearest training instances (ties to the lower class code), by
	/// Euclidean distance over the features present in both vectors; nominal features differ by 0
	/// or 1.
	/// </summary>
	[Machine("1NN", typeof(kNNConfig))]
	[Machine("kNN", typeof(kNNConfig))]
	public class kNN : HostMachine, IClassifier
	{
		DataTableWithTargets train;
		float[][] rows;
		bool[][] missings;
		int k;

		public override void Run(ref bool shouldTerminate)
		{
			train = Input<DataTableWithTargets>("Dataset");
			rows = Enumerable.Range(0, train.InstanceCount).Select(train.Row).ToArray();
			missings = Enumerable.Range(0, train.InstanceCount).Select(train.MissingRow).ToArray();
			k = Config<kNNConfig>().K;
		}

		internal static double Distance(Feature[] features, float[] a, bool[] aMissing, float[] b, bool[] bMissing)
		{
			double sum = 0;
			int common = 0;
			for (int j = 0; j < features.Length; j++)
				if (!aMissing[j] && !bMissing[j]) {
					double d = features[j].Ordered ? a[j] - b[j] : (a[j] == b[j] ? 0 : 1);
					sum += d * d;
					common++;
				}
			return common == 0 ? double.PositiveInfinity : Math.Sqrt(sum);
		}

		public int Classify(float[] vector, bool[] missing)
		{
			int[] votes = new int[train.Classes.FeatureInfo.NrValues];
			IEnumerable<int> nearest = Enumerable.Range(0, train.InstanceCount)
				.OrderBy(i => Distance(train.Features, vector, missing, rows[i], missings[i])).Take(k);
			foreach (int i in nearest)
				votes[train.Class(i)]++;
			return Array.IndexOf(votes, votes.Max());
		}
	}

	/// <summary>
	/// Per class, a normal density (variance floored) for each ordered feature and add-one smoothed
	/// value frequencies for each nominal one; the class of the highest log-probability (ties to the
	/// lower code). Missing values are skipped.
	/// </summary>
	[Machine("Naive Bayesian Classifier", typeof(ClassifierConfig))]
	public class NaiveBayes : HostMachine, IClassifier
	{
		double[] logPrior;
		Func<float, double>[,] logLikelihood;

		public override void Run(ref bool shouldTerminate)
		{
			DataTableWithTargets data = Input<DataTableWithTargets>("Dataset");
			int classes = data.Classes.FeatureInfo.NrValues;
			logPrior = Enumerable.Range(0, classes).Select(c =>
				Math.Log((data.Classes.Codes.Count(k => k == c) + 1.0) / (data.InstanceCount + classes))).ToArray();
			logLikelihood = new Func<float, double>[classes, data.FeaturesCount];
			for (int c = 0; c < classes; c++)
				for (int j = 0; j < data.FeaturesCount; j++) {
					Feature f = data.Features[j];
					if (f.Ordered) {
						var m = Columns.Moments(Columns.Present(data, j, c));
						double variance = Math.Max(m.ss / Math.Max(m.n, 1), 1e-4);
						logLikelihood[c, j] = x => -0.5 * Math.Log(2 * Math.PI * variance) - (x - m.mean) * (x - m.mean) / (2 * variance);
					} else {
						int[] counts = new FeatureStat(f, Columns.Present(data, j, c)).counts;
						logLikelihood[c, j] = x => Math.Log((counts[(int)x] + 1.0) / (counts.Sum() + f.NrValues));
					}
				}
		}

		public int Classify(float[] vector, bool[] missing)
		{
			return Enumerable.Range(0, logPrior.Length).OrderByDescending(c => logPrior[c]
				+ Enumerable.Range(0, vector.Length).Where(j => !missing[j]).Sum(j => logLikelihood[c, j](vector[j]))).First();
		}
	}

	public class ClassificationTestConfig : HostConfig
	{
		public override void Configure(ConfigBuilder confBuilder)
		{
			confBuilder.DeclareInput("Dataset", new Type[] { typeof(IDataTable) }, false);
			confBuilder.DeclareInput("Classifier", new Type[] { typeof(IClassifier) }, false);
			confBuilder.DeclareOutput("Class labels", "ClassLabels", new Type[] { typeof(IDataTable) });
			confBuilder.DeclareOutput("Confusion matrix", "ConfusionMatrix", new Type[] { typeof(IDataTable) });
		}
	}

	/// <summary>
	/// Classifies every instance: "Class labels" holds the predicted classes with the true ones as
	/// targets, "Confusion matrix" a row per true class and a column per predicted one; the result
	/// "Accuracy" is the share classified right.
	/// </summary>
	[Machine("Classification test", typeof(ClassificationTestConfig))]
	public class ClassificationTest : HostMachine
	{
		public IDataTable ClassLabels { get; private set; }
		public IDataTable ConfusionMatrix { get; private set; }

		public override void Run(ref bool shouldTerminate)
		{
			DataTableWithTargets data = Input<DataTableWithTargets>("Dataset");
			IClassifier classifier = Input<IClassifier>("Classifier");
			Feature classes = (Feature)data.Classes.FeatureInfo;
			int n = data.InstanceCount, c = classes.NrValues, right = 0;
			float[,] predicted = new float[n, 1];
			float[,] counts = new float[c, c];
			for (int i = 0; i < n; i++) {
				int p = classifier.Classify(data.Row(i), data.MissingRow(i));
				predicted[i, 0] = p;
				counts[data.Class(i), p]++;
				if (p == data.Class(i))
					right++;
			}
			ClassLabels = new DataTableWithTargets(new[] { new Feature("Predicted", classes.Values) }, predicted, new bool[n, 1], data.Classes);
			ConfusionMatrix = new DataTableWithTargets(classes.Values.Select(v => new Feature(v, null)).ToArray(), counts, new bool[c, c],
				new OneFeatureData(classes, Enumerable.Range(0, c).Select(i => (float)i).ToArray()));
			Base.ResultsRepository["Accuracy"] = (double)right / n;
		}
	}

	public class ExternalTransformationConfig : HostConfig
	{
		public override void Configure(ConfigBuilder confBuilder)
		{
			confBuilder.DeclareInput("Dataset", new Type[] { typeof(IDataSet) }, false);
			confBuilder.DeclareInput("Data transformer", new Type[] { typeof(IDataSetTransformer) }, false);
			confBuilder.DeclareOutput("Transformed data", "TransformedData", new Type[] { typeof(IDataSet) });
		}
	}

	/// <summary>
	/// "Transformed data" is the transformer's Transform of the dataset.
	/// </summary>
	[Machine("External transformation", typeof(ExternalTransformationConfig))]
	public class ExternalTransformation : HostMachine
	{
		public IDataSet TransformedData { get; private set; }

		public override void Run(ref bool shouldTerminate)
		{
			TransformedData = Input<IDataSetTransformer>("Data transformer").Transform(Input<IDataSet>("Dataset"));
		}
	}
}
