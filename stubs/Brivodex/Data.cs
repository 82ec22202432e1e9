// Stand-in for the host framework: data tables, their builder and enumerators, the GM data files
// and the "GM data loader" machine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Brivodex
{
	public interface IDataSet
	{
		int InstanceCount { get; }
		object GetBuilder();
		object InstanceEnumerator();
	}

	public interface IDataTable : IDataSet
	{
		IFeaturesInfo FeaturesInfo { get; }
		int FeaturesCount { get; }
		FeatureStat[] FeatureStatistics { get; }
	}

	public interface IFeaturesInfo
	{
		int Count { get; }
		IFeature this[int index] { get; }
	}

	public interface IFeature
	{
		string Name { get; }
		bool Ordered { get; }
		int NrValues { get; }
		string Value(int code);
	}

	public interface IDataBuilder
	{
		void CloneFrom(IDataSet dataSet);
	}

	public interface IDataTableBuilder : IDataBuilder
	{
		float[,] Values { get; }
		bool[,] Missing { get; }
		IDataSet Build();
	}

	public interface ITargets
	{
		IOneFeatureData Targets { get; }
	}

	public interface IOneFeatureData
	{
		IVectorEnumerator FeatureEnumerator();
		IFeature FeatureInfo { get; }
		FeatureStat FeatureStatistics { get; }
	}

	public interface IVectorEnumerator
	{
		float[] Vector { get; }
		bool[] Missing { get; }
		void GoToInstance(int instance);
	}

	public interface IDataSetTransformer
	{
		IDataSet Transform(IDataSet dataSet);
	}

	/// <summary>
	/// The class code of one instance's features.
	/// </summary>
	public interface IClassifier
	{
		int Classify(float[] vector, bool[] missing);
	}

	public interface IFeatureRanking
	{
		int RankingSize { get; }
		int SelectionSize { get; }
		int FeatureId(int i);
		double Value(int i);
	}

	/// <summary>
	/// mean over the present values; counts[v] instances per nominal value.
	/// </summary>
	public class FeatureStat
	{
		public double mean;
		public int[] counts;

		internal FeatureStat(Feature feature, IEnumerable<float> present)
		{
			List<float> values = present.ToList();
			mean = values.Count == 0 ? double.NaN : values.Average(v => (double)v);
			counts = new int[feature.NrValues];
			foreach (float v in values)
				if (!feature.Ordered)
					counts[(int)v]++;
		}
	}

	/// <summary>
	/// An ordered feature has no value names; a nominal one codes each value by its place.
	/// </summary>
	public class Feature : IFeature
	{
		readonly string name;
		internal readonly string[] Values;

		internal Feature(string name, string[] values)
		{
			this.name = name;
			Values = values;
		}

		public string Name {
			get { return name; }
		}

		public bool Ordered {
			get { return Values == null; }
		}

		public int NrValues {
			get { return Values == null ? 0 : Values.Length; }
		}

		public string Value(int code)
		{
			return Values == null ? code.ToString() : Values[code];
		}
	}

	class FeaturesInfo : IFeaturesInfo
	{
		readonly Feature[] features;

		internal FeaturesInfo(Feature[] features)
		{
			this.features = features;
		}

		public int Count {
			get { return features.Length; }
		}

		public IFeature this[int index] {
			get { return features[index]; }
		}
	}

	class OneFeatureData : IOneFeatureData
	{
		readonly Feature feature;
		internal readonly float[] Codes;

		internal OneFeatureData(Feature feature, float[] codes)
		{
			this.feature = feature;
			Codes = codes;
		}

		public IVectorEnumerator FeatureEnumerator()
		{
			return new VectorEnumerator((float[])Codes.Clone(), new bool[Codes.Length], null, null);
		}

		public IFeature FeatureInfo {
			get { return feature; }
		}

		public FeatureStat FeatureStatistics {
			get { return new FeatureStat(feature, Codes); }
		}
	}

	/// <summary>
	/// Over a table, GoToInstance refills the same arrays with one instance; over one feature, Vector
	/// holds every instance's code.
	/// </summary>
	class VectorEnumerator : IVectorEnumerator
	{
		readonly float[] vector;
		readonly bool[] missing;
		readonly float[,] values;
		readonly bool[,] missings;

		internal VectorEnumerator(float[] vector, bool[] missing, float[,] values, bool[,] missings)
		{
			this.vector = vector;
			this.missing = missing;
			this.values = values;
			this.missings = missings;
		}

		public float[] Vector {
			get { return vector; }
		}

		public bool[] Missing {
			get { return missing; }
		}

		public void GoToInstance(int instance)
		{
			if (values == null)
				return;
			for (int j = 0; j < vector.Length; j++) {
				vector[j] = values[instance, j];
				missing[j] = missings[instance, j];
			}
		}
	}

	class DataTableBuilder : IDataTableBuilder
	{
		DataTableWithTargets source;
		float[,] values;
		bool[,] missing;

		public float[,] Values {
			get { return values; }
		}

		public bool[,] Missing {
			get { return missing; }
		}

		public void CloneFrom(IDataSet dataSet)
		{
			source = (DataTableWithTargets)dataSet;
			values = (float[,])source.Values.Clone();
			missing = (bool[,])source.Missings.Clone();
		}

		public IDataSet Build()
		{
			return new DataTableWithTargets(source.Features, values, missing, source.Classes);
		}
	}

	/// <summary>
	/// Features as [instance, feature] arrays; the class column is held apart as targets.
	/// </summary>
	public class DataTableWithTargets : IDataTable, ITargets
	{
		internal readonly Feature[] Features;
		internal readonly float[,] Values;
		internal readonly bool[,] Missings;
		internal readonly OneFeatureData Classes;

		internal DataTableWithTargets(Feature[] features, float[,] values, bool[,] missings, OneFeatureData classes)
		{
			Features = features;
			Values = values;
			Missings = missings;
			Classes = classes;
		}

		public int InstanceCount {
			get { return Values.GetLength(0); }
		}

		public int FeaturesCount {
			get { return Features.Length; }
		}

		public IFeaturesInfo FeaturesInfo {
			get { return new FeaturesInfo(Features); }
		}

		public FeatureStat[] FeatureStatistics {
			get {
				return Features.Select((f, j) => new FeatureStat(f,
					Enumerable.Range(0, InstanceCount).Where(i => !Missings[i, j]).Select(i => Values[i, j]))).ToArray();
			}
		}

		public IOneFeatureData Targets {
			get { return Classes; }
		}

		internal int Class(int instance)
		{
			return (int)Classes.Codes[instance];
		}

		public object GetBuilder()
		{
			return new DataTableBuilder();
		}

		public object InstanceEnumerator()
		{
			return new VectorEnumerator(new float[FeaturesCount], new bool[FeaturesCount], Values, Missings);
		}

		internal float[] Row(int instance)
		{
			return Enumerable.Range(0, FeaturesCount).Select(j => Values[instance, j]).ToArray();
		}

		internal bool[] MissingRow(int instance)
		{
			return Enumerable.Range(0, FeaturesCount).Select(j => Missings[instance, j]).ToArray();
		}

		/// <summary>
		/// The given instances, in the given order.
		/// </summary>
		internal DataTableWithTargets Subset(IList<int> instances)
		{
			float[,] values = new float[instances.Count, FeaturesCount];
			bool[,] missings = new bool[instances.Count, FeaturesCount];
			for (int i = 0; i < instances.Count; i++)
				for (int j = 0; j < FeaturesCount; j++) {
					values[i, j] = Values[instances[i], j];
					missings[i, j] = Missings[instances[i], j];
				}
			return new DataTableWithTargets(Features, values, missings,
				new OneFeatureData((Feature)Classes.FeatureInfo, instances.Select(i => Classes.Codes[i]).ToArray()));
		}

		public void SaveGMDFile(string path)
		{
			Write(path, true);
		}

		/// <summary>
		/// Names, then (in a GM file) the kinds, then a row per instance with the class last.
		/// </summary>
		internal void Write(string path, bool kinds)
		{
			Feature[] columns = Features.Concat(new[] { (Feature)Classes.FeatureInfo }).ToArray();
			List<string> lines = new List<string> { string.Join(" ", columns.Select(f => f.Name)) };
			if (kinds)
				lines.Add(string.Join(" ", columns.Select(f => f.Ordered ? "o" : string.Join(",", f.Values))));
			for (int i = 0; i < InstanceCount; i++) {
				IEnumerable<string> cells = Features.Select((f, j) => Missings[i, j] ? "?"
					: f.Ordered ? Values[i, j].ToString(CultureInfo.InvariantCulture) : f.Value((int)Values[i, j]));
				lines.Add(string.Join(" ", cells.Concat(new[] { Classes.FeatureInfo.Value(Class(i)) })));
			}
			File.WriteAllLines(path, lines);
		}

		internal static DataTableWithTargets LoadGMDFile(string path)
		{
			string[][] lines = File.ReadAllLines(path).Select(l => l.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
				.Where(l => l.Length > 0).ToArray();
			Feature[] columns = lines[0].Select((name, j) => new Feature(name, lines[1][j] == "o" ? null : lines[1][j].Split(','))).ToArray();
			int n = lines.Length - 2, p = columns.Length - 1;
			float[,] values = new float[n, p];
			bool[,] missings = new bool[n, p];
			float[] classes = new float[n];
			for (int i = 0; i < n; i++)
				for (int j = 0; j <= p; j++) {
					string cell = lines[i + 2][j];
					float code = cell == "?" ? 0 : columns[j].Ordered ? float.Parse(cell, CultureInfo.InvariantCulture)
						: Array.IndexOf(columns[j].Values, cell);
					if (code < 0 && !columns[j].Ordered)
						throw new FormatException(path + ": " + cell + " is no value of " + columns[j].Name);
					if (j < p) {
						values[i, j] = code;
						missings[i, j] = cell == "?";
					} else
						classes[i] = code;
				}
			return new DataTableWithTargets(columns.Take(p).ToArray(), values, missings, new OneFeatureData(columns[p], classes));
		}
	}

	public static class PlainDTSaver
	{
		/// <summary>
		/// A plain text dump: the names, then a row per instance, targets last.
		/// </summary>
		public static void Save(IDataTable table, string path)
		{
			((DataTableWithTargets)table).Write(path, false);
		}
	}

	public class DataLoaderConfig : HostConfig
	{
		public string InputFileName { get; set; }

		public override void Configure(ConfigBuilder confBuilder)
		{
			confBuilder.DeclareOutput("Dataset", "Dataset", new Type[] { typeof(IDataTable) });
		}
	}

	[Machine("GM data loader", typeof(DataLoaderConfig))]
	public class GMDataLoader : HostMachine
	{
		public IDataTable Dataset { get; private set; }

		public override void Run(ref bool shouldTerminate)
		{
			Dataset = DataTableWithTargets.LoadGMDFile(Config<DataLoaderConfig>().InputFileName);
		}
	}
}
