// Stand-in for the host framework: projects, configurations, capsules and machine bases.
// Machines run synchronously, at once, when their capsule is created.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Machines
{
	/// <summary>
	/// Handed to a Project; machines run synchronously, so it holds nothing.
	/// </summary>
	public class LocalTaskMgr
	{
	}
}

namespace Brivodex
{
	public interface IConfiguration : ICloneable
	{
		void Configure(ConfigBuilder confBuilder);
	}

	public interface IMachine
	{
		void SetMachineBase(IMachineBase machineBase);
		void Run(ref bool shouldTerminate);
	}

	public interface IMachineBase
	{
		object GetInput(string name);
		ConfigBase ConfBase { get; }
	}

	public interface IOutput
	{
	}

	public interface IBrivodex
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class MachineAttribute : Attribute
	{
		public readonly string Name;
		public readonly Type ConfigType;

		public MachineAttribute(string name, Type configType)
		{
			Name = name;
			ConfigType = configType;
		}
	}

	public class IOInfo
	{
		public string name;
		public Type[] types;
	}

	public class MachineInfo
	{
		public string name;
		public Type machineType;
		public Type configType;
		public IOInfo[] inputs;
		public IOInfo[] outputs;
	}

	/// <summary>
	/// Collects what a configuration declares; an output with a null property is the machine itself.
	/// </summary>
	public class ConfigBuilder
	{
		internal readonly List<IOInfo> Inputs = new List<IOInfo>();
		internal readonly List<IOInfo> Outputs = new List<IOInfo>();
		internal readonly Dictionary<string, string> Properties = new Dictionary<string, string>();

		public void DeclareInput(string name, Type[] types, bool optional)
		{
			Inputs.Add(new IOInfo { name = name, types = types });
		}

		public void DeclareOutput(string name, string property, Type[] types)
		{
			Outputs.Add(new IOInfo { name = name, types = types });
			Properties[name] = property;
		}
	}

	public class Project
	{
		readonly Dictionary<string, MachineInfo> machines = new Dictionary<string, MachineInfo>();

		public Project(Machines.LocalTaskMgr taskMgr)
		{
			Register(typeof(Project).Assembly);
		}

		/// <summary>
		/// Registers every [Machine] class of the named assembly.
		/// </summary>
		public void LoadAssembly(string name)
		{
			Register(Assembly.Load(name));
		}

		void Register(Assembly assembly)
		{
			foreach (Type type in assembly.GetTypes())
				foreach (MachineAttribute m in type.GetCustomAttributes<MachineAttribute>())
					machines[m.Name] = new MachineInfo { name = m.Name, machineType = type, configType = m.ConfigType };
		}

		public ConfigBase GetConfiguration(string machine)
		{
			return GetConfiguration(machine, machine);
		}

		public ConfigBase GetConfiguration(string machine, string label)
		{
			MachineInfo info;
			if (!machines.TryGetValue(machine, out info))
				throw new ArgumentException("Unknown machine: " + machine);
			return new ConfigBase(info.machineType, (IConfiguration)Activator.CreateInstance(info.configType), label);
		}

		public ConfigBase GetConfiguration(SchemeConfig scheme)
		{
			return new ConfigBase(typeof(Box), scheme, "Box");
		}

		/// <summary>
		/// Builds the capsule and runs its machine at once.
		/// </summary>
		public Capsule Create(ConfigBase config)
		{
			Capsule capsule = new Capsule(config, null);
			capsule.Run(null, null);
			return capsule;
		}

		public void WaitAll()
		{
		}

		public void Close()
		{
		}

		public MachineInfo[] AvailableMachines()
		{
			List<MachineInfo> list = new List<MachineInfo>();
			foreach (MachineInfo m in machines.Values) {
				ConfigBuilder builder = new ConfigBuilder();
				((IConfiguration)Activator.CreateInstance(m.configType)).Configure(builder);
				list.Add(new MachineInfo { name = m.name, machineType = m.machineType, configType = m.configType,
					inputs = builder.Inputs.Count == 0 ? null : builder.Inputs.ToArray(),
					outputs = builder.Outputs.Count == 0 ? null : builder.Outputs.ToArray() });
			}
			return list.ToArray();
		}
	}

	/// <summary>
	/// One input's source: another capsule's output, an input of the enclosing box, or an output of
	/// the box's subconfiguration under a key.
	/// </summary>
	class Binding
	{
		internal Capsule Capsule;
		internal string ParentInput;
		internal int Key;
		internal string Output;

		internal object Resolve(Capsule parent, IDictionary<int, Capsule> siblings)
		{
			if (Capsule != null)
				return Capsule.Machine.GetOutput(Output);
			if (ParentInput != null)
				return parent.Machine.GetInput(ParentInput);
			return siblings[Key].Machine.GetOutput(Output);
		}
	}

	public class InputBindings
	{
		internal readonly Dictionary<string, Binding> Bindings = new Dictionary<string, Binding>();

		public void BindCapsule(string input, Capsule capsule, string output)
		{
			Bindings[input] = new Binding { Capsule = capsule, Output = output };
		}

		public void BindParentInput(string input, string parentInput)
		{
			Bindings[input] = new Binding { ParentInput = parentInput };
		}

		public void BindSiblingConfig(string input, int key, string output)
		{
			Bindings[input] = new Binding { Key = key, Output = output };
		}

		internal IEnumerable<int> SiblingKeys()
		{
			return Bindings.Values.Where(b => b.Capsule == null && b.ParentInput == null).Select(b => b.Key);
		}
	}

	/// <summary>
	/// A box's outputs, each the output of the subconfiguration under a key.
	/// </summary>
	public class OutputBindings
	{
		internal readonly Dictionary<string, KeyValuePair<int, string>> Bindings = new Dictionary<string, KeyValuePair<int, string>>();

		public void Bind(string output, int key, string subOutput)
		{
			Bindings[output] = new KeyValuePair<int, string>(key, subOutput);
		}
	}

	public class ConfigBase
	{
		public readonly IConfiguration Configuration;
		public readonly InputBindings Inputs = new InputBindings();
		public readonly OutputBindings Outputs;
		public readonly SortedDictionary<int, ConfigBase> Subconfigurations;
		internal readonly Type MachineType;
		internal readonly string Label;
		internal readonly List<Query.ICommentator> Commentators = new List<Query.ICommentator>();

		internal ConfigBase(Type machineType, IConfiguration configuration, string label)
		{
			MachineType = machineType;
			Configuration = configuration;
			Label = label;
			SchemeConfig scheme = configuration as SchemeConfig;
			Outputs = scheme != null ? scheme.Outputs : new OutputBindings();
			Subconfigurations = scheme != null ? scheme.Subconfigurations : new SortedDictionary<int, ConfigBase>();
		}

		/// <summary>
		/// The commentator adds its labels to the results each time a machine of this config has run.
		/// </summary>
		public void DeclareCommentator(Query.ICommentator commentator)
		{
			Commentators.Add(commentator);
		}

		public override string ToString()
		{
			return Label;
		}
	}

	public class Capsule
	{
		internal readonly ConfigBase Config;
		internal readonly Capsule Parent;
		internal readonly List<Capsule> Children = new List<Capsule>();
		internal readonly Dictionary<string, object> Labels = new Dictionary<string, object>();
		public readonly MachineBase Machine;

		internal Capsule(ConfigBase config, Capsule parent)
		{
			Config = config;
			Parent = parent;
			Machine = new MachineBase(this);
			if (parent != null)
				parent.Children.Add(this);
		}

		/// <summary>
		/// Resolves the bound inputs, lays the given ones over them and runs the machine.
		/// </summary>
		internal void Run(IDictionary<int, Capsule> siblings, IDictionary<string, object> given)
		{
			foreach (KeyValuePair<string, Binding> b in Config.Inputs.Bindings)
				Machine.Inputs[b.Key] = b.Value.Resolve(Parent, siblings);
			if (given != null)
				foreach (KeyValuePair<string, object> g in given)
					Machine.Inputs[g.Key] = g.Value;
			Machine.Start();
		}

		internal Capsule RunChild(ConfigBase config, IDictionary<int, Capsule> siblings, IDictionary<string, object> given)
		{
			Capsule child = new Capsule(config, this);
			child.Run(siblings, given);
			return child;
		}

		/// <summary>
		/// A label set on this capsule or on the nearest capsule above it.
		/// </summary>
		internal object Label(string name)
		{
			object value;
			if (Labels.TryGetValue(name, out value))
				return value;
			return Parent == null ? null : Parent.Label(name);
		}

		internal IEnumerable<Capsule> Walk()
		{
			yield return this;
			foreach (Capsule child in Children)
				foreach (Capsule c in child.Walk())
					yield return c;
		}

		public object Result(string label)
		{
			return Machine.ResultsRepository[label];
		}

		public void WaitFor()
		{
		}
	}

	public class MachineBase : IMachineBase
	{
		internal readonly Capsule Capsule;
		internal readonly Dictionary<string, object> Inputs = new Dictionary<string, object>();
		IMachine machine;

		public readonly LabelValueRepository ResultsRepository = new LabelValueRepository();

		internal MachineBase(Capsule capsule)
		{
			Capsule = capsule;
		}

		public ConfigBase ConfBase {
			get { return Capsule.Config; }
		}

		public object GetInput(string name)
		{
			object value;
			Inputs.TryGetValue(name, out value);
			return value;
		}

		/// <summary>
		/// A box hands on the output of its child capsule; a machine gives the property that its
		/// config names, or itself.
		/// </summary>
		public object GetOutput(string name)
		{
			KeyValuePair<int, string> bound;
			if (ConfBase.Outputs.Bindings.TryGetValue(name, out bound)) {
				ConfigBase sub = ConfBase.Subconfigurations[bound.Key];
				return Capsule.Children.Last(c => c.Config == sub).Machine.GetOutput(bound.Value);
			}
			ConfigBuilder builder = new ConfigBuilder();
			ConfBase.Configuration.Configure(builder);
			string property;
			if (!builder.Properties.TryGetValue(name, out property))
				throw new ArgumentException("No output " + name + " in " + ConfBase);
			return property == null ? machine : machine.GetType().GetProperty(property).GetValue(machine);
		}

		internal void Start()
		{
			machine = (IMachine)Activator.CreateInstance(ConfBase.MachineType);
			machine.SetMachineBase(this);
			bool shouldTerminate = false;
			machine.Run(ref shouldTerminate);
			foreach (Query.ICommentator commentator in ConfBase.Commentators)
				commentator.Comment(Capsule);
		}
	}

	public class LabelValueRepository
	{
		internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

		public object this[string label] {
			get { return Values[label]; }
			set { Values[label] = value; }
		}

		/// <summary>
		/// One record of every label, with the given one as the main label.
		/// </summary>
		public Query.Series GetAsSeries(string label)
		{
			Query.Series series = new Query.Series(label);
			series.Records.Add(new Dictionary<string, object>(Values));
			return series;
		}
	}

	/// <summary>
	/// Base of the stand-in's own machines.
	/// </summary>
	public abstract class HostMachine : IMachine
	{
		protected MachineBase Base;

		public void SetMachineBase(IMachineBase machineBase)
		{
			Base = (MachineBase)machineBase;
		}

		public abstract void Run(ref bool shouldTerminate);

		protected T Input<T>(string name)
		{
			return (T)Base.GetInput(name);
		}

		protected T Config<T>()
		{
			return (T)Base.ConfBase.Configuration;
		}
	}

	/// <summary>
	/// Base of the stand-in's own configurations.
	/// </summary>
	public abstract class HostConfig : IConfiguration
	{
		public abstract void Configure(ConfigBuilder confBuilder);

		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
