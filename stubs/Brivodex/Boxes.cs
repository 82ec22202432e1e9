// Stand-in for the host framework: boxes (SchemeConfig), the "Repeater" and the "TrainTest
// Distribution Board".
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brivodex
{
	/// <summary>
	/// A box: subconfigurations under keys, the box's declared inputs and outputs, and each output
	/// bound to an output of a subconfiguration.
	/// </summary>
	public class SchemeConfig : HostConfig
	{
		internal readonly List<IOInfo> Inputs = new List<IOInfo>();
		readonly List<IOInfo> outputs = new List<IOInfo>();
		public readonly SortedDictionary<int, ConfigBase> Subconfigurations = new SortedDictionary<int, ConfigBase>();
		public readonly OutputBindings Outputs = new OutputBindings();

		public void DeclareInput(string name, Type type)
		{
			Inputs.Add(new IOInfo { name = name, types = new Type[] { type } });
		}

		public void DeclareOutput(string name, Type type)
		{
			outputs.Add(new IOInfo { name = name, types = new Type[] { type } });
		}

		public void DeclareOutputBinding(string output, int key, string subOutput)
		{
			Outputs.Bind(output, key, subOutput);
		}

		public override void Configure(ConfigBuilder confBuilder)
		{
			foreach (IOInfo input in Inputs)
				confBuilder.DeclareInput(input.name, input.types, false);
			foreach (IOInfo output in outputs)
				confBuilder.DeclareOutput(output.name, null, output.types);
		}
	}

	/// <summary>
	/// Runs each subconfiguration as a child capsule once the siblings that it binds to have run.
	/// </summary>
	public class Box : HostMachine
	{
		public override void Run(ref bool shouldTerminate)
		{
			Dictionary<int, Capsule> done = new Dictionary<int, Capsule>();
			SortedDictionary<int, ConfigBase> subs = Base.ConfBase.Subconfigurations;
			while (done.Count < subs.Count) {
				int before = done.Count;
				foreach (KeyValuePair<int, ConfigBase> sub in subs)
					if (!done.ContainsKey(sub.Key) && sub.Value.Inputs.SiblingKeys().All(done.ContainsKey))
						done[sub.Key] = Base.Capsule.RunChild(sub.Value, done, null);
				if (done.Count == before)
					throw new InvalidOperationException("Sibling bindings in " + Base.ConfBase + " name no key or form a cycle");
			}
		}
	}

	/// <summary>
	/// Subconfiguration 0 is a box that outputs "Distribution Board"; subconfiguration 1 is a box
	/// run once per fold with the inputs "Training dataset" and "Test dataset".
	/// </summary>
	public class RepeaterConfig : SchemeConfig
	{
		public int Count { get; set; } = 1;
		public int CoexistingMachines { get; set; } = 1;

		public RepeaterConfig()
		{
			Subconfigurations.Add(0, new ConfigBase(typeof(Box), new SchemeConfig(), "Box"));
			Subconfigurations.Add(1, new ConfigBase(typeof(Box), new SchemeConfig(), "Box"));
		}

		/// <summary>
		/// The repeater takes the inputs that subconfiguration 0 declares, and hands them on to it.
		/// </summary>
		public void SynchronizeIO(ConfigBase repeater)
		{
			Inputs.Clear();
			Inputs.AddRange(((SchemeConfig)repeater.Subconfigurations[0].Configuration).Inputs);
		}
	}

	/// <summary>
	/// Count repetitions: the board anew, then the second box for every fold; those capsules carry
	/// the labels "Repetition" and "Fold".
	/// </summary>
	[Machine("Repeater", typeof(RepeaterConfig))]
	public class Repeater : HostMachine
	{
		public override void Run(ref bool shouldTerminate)
		{
			SortedDictionary<int, ConfigBase> subs = Base.ConfBase.Subconfigurations;
			for (int r = 0; r < Config<RepeaterConfig>().Count; r++) {
				Capsule board = Base.Capsule.RunChild(subs[0], null, Base.Inputs);
				DistributionBoard folds = (DistributionBoard)board.Machine.GetOutput("Distribution Board");
				for (int f = 0; f < folds.Training.Length; f++) {
					Capsule fold = Base.Capsule.RunChild(subs[1], null, new Dictionary<string, object> {
						{ "Training dataset", folds.Training[f] }, { "Test dataset", folds.Test[f] } });
					fold.Labels["Repetition"] = r;
					fold.Labels["Fold"] = f;
				}
			}
		}
	}

	public class TTDistributionBoardConfig : HostConfig
	{
		public int Folds { get; set; } = 10;

		public override void Configure(ConfigBuilder confBuilder)
		{
			confBuilder.DeclareInput("Dataset", new Type[] { typeof(IDataTable) }, false);
			confBuilder.DeclareOutput("Distribution Board", null, new Type[] { typeof(DistributionBoard) });
		}
	}

	/// <summary>
	/// Shuffles the dataset within each class and deals it into Folds parts, so each part keeps the
	/// classes' shares: fold f tests on part f and trains on the rest.
	/// </summary>
	[Machine("TrainTest Distribution Board", typeof(TTDistributionBoardConfig))]
	public class DistributionBoard : HostMachine
	{
		public IDataTable[] Training { get; private set; }
		public IDataTable[] Test { get; private set; }

		public override void Run(ref bool shouldTerminate)
		{
			DataTableWithTargets data = Input<DataTableWithTargets>("Dataset");
			int folds = Config<TTDistributionBoardConfig>().Folds;
			Random random = new Random();
			int[] order = Enumerable.Range(0, data.InstanceCount).OrderBy(i => data.Class(i)).ThenBy(i => random.Next()).ToArray();
			Training = new IDataTable[folds];
			Test = new IDataTable[folds];
			for (int f = 0; f < folds; f++) {
				Test[f] = data.Subset(order.Where((i, place) => place % folds == f).ToList());
				Training[f] = data.Subset(order.Where((i, place) => place % folds != f).ToList());
			}
		}
	}
}
