/*
 * Runs a set of static example experiments against a Brivodex.Project. Each method follows the
 * same pattern. It fetches named configurations from the project and sets their options. It wires
 * outputs to inputs, either from earlier capsules or from sibling and parent configs inside
 * hand-built SchemeConfig boxes. It then creates capsules, waits for the project, and reads
 * outputs or result values. Every input file is found by appending a bare file name to the shared
 * dataPath field, and most result files are written by bare name to the working directory.
 * MDBasic1Test reads breast-cancer-test70.dat, which MDMissingGen1Test writes, so that method has
 * to run first.
 */
using System;

namespace TutorialPrg
{
	/// <summary>
	/// Every member is static and the only shared state is dataPath. Methods can be called in any
	/// order, except where one reads a file another one writes.
	/// </summary>
	public class TutorialExpl
	{
		/// <summary>
		/// Read once, when the type is first used, from the user-scope CI_DATA variable. Paths are
		/// built by plain concatenation, so the value must end with a directory separator:
		/// "C:\data\" + "iris.dat" works, while "C:\data" gives "C:\datairis.dat". When the
		/// variable is unset the value is null, and null + "iris.dat" is just "iris.dat".
		/// </summary>
		protected static string dataPath = Environment.GetEnvironmentVariable("CI_DATA", EnvironmentVariableTarget.User);

		//-------------------------------------------------------------------------------------
        public static void MDMissingGen1Test(Brivodex.Project project)
		{
            // Echoes the directory actually picked up; when CI_DATA is unset this prints an empty
            // line.
            Console.WriteLine(dataPath);

            // The cast to DataLoaderConfig throws InvalidCastException if the named configuration
            // holds another type. Setting InputFileName before Create is what points the capsule
            // at the file.
            Brivodex.ConfigBase data = project.GetConfiguration("GM data loader");
            ((Brivodex.DataLoaderConfig)data.Configuration).InputFileName = dataPath + "breast-cancer-test.dat";
           
            // This single loader capsule is the shared source; all four generators below bind to
            // its "Dataset" output, so the file is loaded once.
            Brivodex.Capsule dataCapsule = project.Create(data);
            

            // The four LossRate values are set one after another on missing1..missing4. The code
            // therefore relies on each GetConfiguration call returning its own config object
            // rather than one shared instance.
            Brivodex.ConfigBase missing1 = project.GetConfiguration("MDMissingGen");
            ((Brivodex.MDMissingGenConfig)missing1.Configuration).LossRate = 10;
            // BindCapsule takes this config's input name, the source capsule, and the source's
            // output name, in that order.
            missing1.Inputs.BindCapsule("Dataset", dataCapsule, "Dataset");
            // Each capsule is created right after its config is finished, so later edits to
            // missing1 would not reach missing1Capsule.
            Brivodex.Capsule missing1Capsule = project.Create(missing1);

            Brivodex.ConfigBase missing2 = project.GetConfiguration("MDMissingGen");
            ((Brivodex.MDMissingGenConfig)missing2.Configuration).LossRate = 30;
            // Same source as missing1; only the LossRate differs, giving four variants of one
            // dataset.
            missing2.Inputs.BindCapsule("Dataset", dataCapsule, "Dataset");
            Brivodex.Capsule missing2Capsule = project.Create(missing2);

            Brivodex.ConfigBase missing3 = project.GetConfiguration("MDMissingGen");
            ((Brivodex.MDMissingGenConfig)missing3.Configuration).LossRate = 50;
            missing3.Inputs.BindCapsule("Dataset", dataCapsule, "Dataset");
            Brivodex.Capsule missing3Capsule = project.Create(missing3);

            Brivodex.ConfigBase missing4 = project.GetConfiguration("MDMissingGen");
            ((Brivodex.MDMissingGenConfig)missing4.Configuration).LossRate = 70;
            missing4.Inputs.BindCapsule("Dataset", dataCapsule, "Dataset");
            Brivodex.Capsule missing4Capsule = project.Create(missing4);
            

            // All four generator capsules are awaited together before any output is read below.
            project.WaitAll();

           
            // Each generator's output is saved under a name that carries its own LossRate: the
            // capsule configured with 10 writes breast-cancer-test10.dat, 30 writes test30, 50
            // writes test50 and 70 writes test70.
            Brivodex.IDataTable missingDataTable1 = (Brivodex.IDataTable)missing1Capsule.Machine.GetOutput("Dataset");
            (missingDataTable1 as Brivodex.DataTableWithTargets).SaveGMDFile(dataPath + "breast-cancer-test10.dat");

            // Same read-and-save step for the LossRate 30 capsule; the as-cast to
            // DataTableWithTargets is what exposes SaveGMDFile.
            Brivodex.IDataTable missingDataTable2 = (Brivodex.IDataTable)missing2Capsule.Machine.GetOutput("Dataset");
            (missingDataTable2 as Brivodex.DataTableWithTargets).SaveGMDFile(dataPath + "breast-cancer-test30.dat");

            Brivodex.IDataTable missingDataTable3 = (Brivodex.IDataTable)missing3Capsule.Machine.GetOutput("Dataset");
            (missingDataTable3 as Brivodex.DataTableWithTargets).SaveGMDFile(dataPath + "breast-cancer-test50.dat");

            // breast-cancer-test70.dat written here is the file MDBasic1Test loads as its test
            // data.
            Brivodex.IDataTable missingDataTable4 = (Brivodex.IDataTable)missing4Capsule.Machine.GetOutput("Dataset");
            (missingDataTable4 as Brivodex.DataTableWithTargets).SaveGMDFile(dataPath + "breast-cancer-test70.dat");
            
            

        }
		//-------------------------------------------------------------------------------------
        public static void MDBasic1Test(Brivodex.Project project)
        {
            // Builds a chain: load full data, train the MDDataAugmentation machine on it, and
            // train 1NN on that machine's output. The trained filler is then applied to the 70%
            // file and the classifier is tested on the result.
            Console.WriteLine(dataPath);

           
            Brivodex.ConfigBase data = project.GetConfiguration("GM data loader");
            ((Brivodex.DataLoaderConfig)data.Configuration).InputFileName = dataPath + "breast-cancer-test.dat";
            // This capsule feeds only the augmentation machine; the 1NN below trains on the
            // augmented output, not on this raw table.
            Brivodex.Capsule dataCapsule = project.Create(data);
            


            // One capsule of this config supplies two outputs used below: "Dataset" for 1NN
            // training and "MissingDataFiller" as the transformer for the second file.
            Brivodex.ConfigBase maindata = project.GetConfiguration("MDDataAugmentation");
            maindata.Inputs.BindCapsule("Dataset", dataCapsule, "Dataset");
            Brivodex.Capsule maindataCapsule = project.Create(maindata);
            

            // 1NN reads maindataCapsule's "Dataset", so it trains on data that has already passed
            // through MDDataAugmentation.
            Brivodex.ConfigBase nn = project.GetConfiguration("1NN");
            nn.Inputs.BindCapsule("Dataset", maindataCapsule, "Dataset");
            Brivodex.Capsule nnCapsule = project.Create(nn);
            

           
            // This file only exists after MDMissingGen1Test has run with the same CI_DATA.
            Brivodex.ConfigBase data2 = project.GetConfiguration("GM data loader");
            ((Brivodex.DataLoaderConfig)data2.Configuration).InputFileName = dataPath + "breast-cancer-test70.dat";
            Brivodex.Capsule data2Capsule = project.Create(data2);
           
           
            // The External transformation takes a dataset and a separately trained transformer. It
            // is the same pairing MachineTestExtTrans uses with a Standardizer, here fed by the
            // filler learned from the complete file.
            Brivodex.ConfigBase external = project.GetConfiguration("External transformation");
            external.Inputs.BindCapsule("Dataset", data2Capsule, "Dataset");
            // The third argument names the output on maindataCapsule; it must match the output
            // name the MDDataAugmentation machine exposes.
            external.Inputs.BindCapsule("Data transformer", maindataCapsule, "MissingDataFiller");
            Brivodex.Capsule externalCapsule = project.Create(external);
            


            // The test pairs the filled 70% data with the 1NN trained on the augmented full data,
            // so training and test rows come from different files.
            Brivodex.ConfigBase classTest = project.GetConfiguration("Classification test");
            // The test's Dataset is the external transform's "Transformed data" output, not
            // data2Capsule directly.
            classTest.Inputs.BindCapsule("Dataset", externalCapsule, "Transformed data");
            classTest.Inputs.BindCapsule("Classifier", nnCapsule, "Classifier");
            Brivodex.Capsule classTestCapsule = project.Create(classTest);
            

            
            // Every capsule in the chain above is awaited before the class labels are read.
            project.WaitAll();
            
            // The output is cast to IDataTable so it can be handed to PlainDTSaver below.
            Brivodex.IDataTable returnedCapsule = (Brivodex.IDataTable)classTestCapsule.Machine.GetOutput("Class labels");

      
            // With dataPath unset this name, like the ones below, resolves in the working directory.
            Brivodex.PlainDTSaver.Save(returnedCapsule, dataPath + "ClassLabels.txt");
          

            // The results repository is cast to LabelValueRepository to reach its string indexer;
            // the cast throws if the machine keeps its results in another type.
            Console.WriteLine("Accuracy: {0}", ((Brivodex.LabelValueRepository)classTestCapsule.Machine.ResultsRepository)["Accuracy"]);
           

        }
        /// <summary>
        /// Loads iris and runs one NaiveMethodClass capsule on it; the method ends once WaitAll
        /// returns.
        /// </summary>
        public static void MDBasicClass1Test(Brivodex.Project project)
        {
            Console.WriteLine(dataPath);

           
            Brivodex.ConfigBase data = project.GetConfiguration("GM data loader");
            ((Brivodex.DataLoaderConfig)data.Configuration).InputFileName = dataPath + "iris.dat";
            // Prints the full resolved path, which shows whether dataPath was prefixed as
            // expected.
            Console.WriteLine("Path: "+ ((Brivodex.DataLoaderConfig)data.Configuration).InputFileName);
            Brivodex.Capsule dataCapsule = project.Create(data);
            
            // The machine's "Dataset" input is the loader's "Dataset" output; no options are set,
            // so it runs with its configuration's own values.
            Brivodex.ConfigBase maindata = project.GetConfiguration("NaiveMethodClass");
            maindata.Inputs.BindCapsule("Dataset", dataCapsule, "Dataset");
            Brivodex.Capsule maindataCapsule = project.Create(maindata);

            project.WaitAll();

          

        }
	    /// <summary>
	    /// Same load-and-run pattern as MDBasicClass1Test, with the MDkNN configuration in place of
	    /// NaiveMethodClass.
	    /// </summary>
	    public static void MDkNN1Test(Brivodex.Project project)
		{
            Console.WriteLine(dataPath);

           
            Brivodex.ConfigBase data = project.GetConfiguration("GM data loader");
            ((Brivodex.DataLoaderConfig)data.Configuration).InputFileName = dataPath + "iris.dat";
            Console.WriteLine("Path: "+ ((Brivodex.DataLoaderConfig)data.Configuration).InputFileName);
            Brivodex.Capsule dataCapsule = project.Create(data);
            
            // Bound straight to the loader output; nothing is read back after WaitAll.
            Brivodex.ConfigBase maindata = project.GetConfiguration("MDkNN");
            maindata.Inputs.BindCapsule("Dataset", dataCapsule, "Dataset");
            Brivodex.Capsule maindataCapsule = project.Create(maindata);

            project.WaitAll();

          

        }
        //-------------------------------------------------------------------------------------

        public static void MDEM1Test(Brivodex.Project project)
		{
            // Same load-and-run pattern, here with the MDExpectationMaximization configuration.
            Console.WriteLine(dataPath);

           
            Brivodex.ConfigBase data = project.GetConfiguration("GM data loader");
            ((Brivodex.DataLoaderConfig)data.Configuration).InputFileName = dataPath + "iris.dat";
            Console.WriteLine("Path: "+ ((Brivodex.DataLoaderConfig)data.Configuration).InputFileName);
            Brivodex.Capsule dataCapsule = project.Create(data);
            
            // A single capsule on iris; the method returns when WaitAll does.
            Brivodex.ConfigBase maindata = project.GetConfiguration("MDExpectationMaximization");
            maindata.Inputs.BindCapsule("Dataset", dataCapsule, "Dataset");
            Brivodex.Capsule maindataCapsule = project.Create(maindata);

            project.WaitAll();

          

        }
         //-------------------------------------------------------------------------------------
       public static void MDDA1Test(Brivodex.Project project)
		{
            // Runs MDDataAugmentation on iris, the same configuration MDBasic1Test trains on the
            // breast-cancer file.
            Console.WriteLine(dataPath);


            Brivodex.ConfigBase data = project.GetConfiguration("GM data loader");
            ((Brivodex.DataLoaderConfig)data.Configuration).InputFileName = dataPath + "iris.dat";
            Console.WriteLine("Path: " + ((Brivodex.DataLoaderConfig)data.Configuration).InputFileName);
            Brivodex.Capsule dataCapsule = project.Create(data);

            // Only the capsule's run matters here; neither "Dataset" nor "MissingDataFiller" is
            // read afterwards.
            Brivodex.ConfigBase maindata = project.GetConfiguration("MDDataAugmentation");
            maindata.Inputs.BindCapsule("Dataset", dataCapsule, "Dataset");
            Brivodex.Capsule maindataCapsule = project.Create(maindata);

            project.WaitAll();

         

        }
            //---------------------------------------------------------------------
        public static void DataPrint(Brivodex.Project project)
        {

            // Loads iris, then prints every row with its class name, followed by each feature's
            // name, its Ordered flag, and the list of class values.
            Brivodex.ConfigBase data = project.GetConfiguration("GM data loader");
            (data.Configuration as Brivodex.DataLoaderConfig).InputFileName = dataPath + "iris.dat";
            Brivodex.Capsule dataCapsule = project.Create(data);


            project.WaitAll();

            // The loader output is viewed as IDataSet here and as IDataTable and ITargets below;
            // the same object is used through all three interfaces.
            Brivodex.IDataSet set = dataCapsule.Machine.GetOutput("Dataset") as Brivodex.IDataSet;
            Brivodex.IDataTable data1 = set as Brivodex.IDataTable;


            //Wypisujewszystkie wartości w tablicy
            Brivodex.IVectorEnumerator instances = (Brivodex.IVectorEnumerator)data1.InstanceEnumerator();
            // The array is taken once, before the loop. The loop keeps reading this same reference
            // after each GoToInstance, so it relies on the enumerator refilling this array in
            // place.
            float[] vector = instances.Vector;

            // Class labels are kept apart from the feature table, and are reached through the
            // ITargets view of the same set.
            Brivodex.IOneFeatureData allClassLabelsForObjects = (set as Brivodex.ITargets).Targets;
            Brivodex.IVectorEnumerator classLabel = allClassLabelsForObjects.FeatureEnumerator();
            // cl is indexed by instance number below, so the code treats it as the whole label
            // column, one float per row.
            float[] cl = classLabel.Vector;
            classLabel.GoToInstance(0);
            // FeatureInfo maps an integer class index to its value name through Value(int).
            Brivodex.IFeature classFeatureStructureWithValues = allClassLabelsForObjects.FeatureInfo;


            // Rows run from 0 to InstanceCount - 1, and each row prints FeaturesCount values
            // followed by its class name.
            for (int instance = 0; instance < data1.InstanceCount; instance++)
            {
                instances.GoToInstance(instance);// wywolanie tej metody powoduje transformacje tablicy po kazdym wyswietleniu obiektu
                for (int feature = 0; feature < data1.FeaturesCount; feature++)
                {
                    Console.Write("{0} ", vector[feature]);
                }
                // The stored label is a float, and the int cast turns it into the index that Value
                // expects. For example, a stored 2.0 prints the third class value name.
                Console.Write("{0}", classFeatureStructureWithValues.Value((int)cl[instance]));
                Console.WriteLine();
            }


           
            for (int i = 0; i < data1.FeaturesCount; i++)
            {
                // Ordered selects which of the two words is printed for each feature.
                Console.WriteLine("Cecha: {0} jest {1}.", data1.FeaturesInfo[i].Name, data1.FeaturesInfo[i].Ordered ? "porządkowa" : "nieporządkowa");
            }
            // NrValues is the number of distinct class values, and it also bounds the loop that
            // lists them.
            Console.WriteLine("Liczba klas: {0}", allClassLabelsForObjects.FeatureInfo.NrValues);

            Console.Write("Klasy: ");
            // Class names are printed in index order 0..NrValues-1, the same order the int labels
            // refer to.
            for (int nrc = 0; nrc < allClassLabelsForObjects.FeatureInfo.NrValues; nrc++)
            {
                Console.Write("{0} ", allClassLabelsForObjects.FeatureInfo.Value(nrc));

            }
            Console.WriteLine();

        }
        public static void DataPrint2(Brivodex.Project project)
        {

            Brivodex.ConfigBase data = project.GetConfiguration("GM data loader");
            (data.Configuration as Brivodex.DataLoaderConfig).InputFileName = dataPath + "iris.dat";
            Brivodex.Capsule dataCapsule = project.Create(data);


            // Same printout as DataPrint, but taken after an Equal Width Discretizer with K = 3,
            // so feature values are the discretizer's output.
            Brivodex.ConfigBase eqwDiscretizer = project.GetConfiguration("Equal Width Discretizer");
            (eqwDiscretizer.Configuration as Brivodex.EqWDiscretizerConfig).K = 3;
            eqwDiscretizer.Inputs.BindCapsule("Dataset", dataCapsule, "Dataset");
            Brivodex.Capsule eqwDiscretizerCapsule = project.Create(eqwDiscretizer);
            project.WaitAll();

            // Reads the discretizer's output, not the loader's, so the printed table is the
            // transformed one.
            Brivodex.IDataSet set = eqwDiscretizerCapsule.Machine.GetOutput("Dataset") as Brivodex.IDataSet;
            Brivodex.IDataTable data1 = set as Brivodex.IDataTable;


            //Wypisuje wszystkie wartości w tablicy
            Brivodex.IVectorEnumerator instances = (Brivodex.IVectorEnumerator)data1.InstanceEnumerator();
            float[] vector = instances.Vector;

            Brivodex.IOneFeatureData allClassLabelsForObjects = (set as Brivodex.ITargets).Targets;
            Brivodex.IVectorEnumerator classLabel = allClassLabelsForObjects.FeatureEnumerator();
            float[] cl = classLabel.Vector;
            classLabel.GoToInstance(0);
            Brivodex.IFeature classFeatureStructureWithValues = allClassLabelsForObjects.FeatureInfo;


            for (int instance = 0; instance < data1.InstanceCount; instance++)
            {
                // As in DataPrint, vector is read after each GoToInstance without being fetched
                // again.
                instances.GoToInstance(instance);// wywolanie tej metody powoduje transformacje tablicy po kazdym wyswietleniu obiektu
                for (int feature = 0; feature < data1.FeaturesCount; feature++)
                {
                    Console.Write("{0} ", vector[feature]);
                }
                Console.Write("{0}", classFeatureStructureWithValues.Value((int)cl[instance]));
                Console.WriteLine();
            }


            //Wypisuje liczbe obiektow w klasie
            for (int nrc = 0; nrc < allClassLabelsForObjects.FeatureInfo.NrValues; nrc++)
            {
                // counts is indexed by the same class index as Value(nrc), so each line pairs a
                // class name with its row count.
                Console.WriteLine("Liczba wektorów klasy {0}: {1}", allClassLabelsForObjects.FeatureInfo.Value(nrc), allClassLabelsForObjects.FeatureStatistics.counts[nrc]);

            }

            for (int i = 0; i < data1.FeaturesCount; i++)
            {
                Console.WriteLine("Cecha: {0} jest {1}.", data1.FeaturesInfo[i].Name, data1.FeaturesInfo[i].Ordered ? "porządkowa" : "nieporządkowa");
            }
            Console.WriteLine("Liczba klas: {0}", allClassLabelsForObjects.FeatureInfo.NrValues);

            Console.Write("Klasy: ");
            for (int nrc = 0; nrc < allClassLabelsForObjects.FeatureInfo.NrValues; nrc++)
            {
                Console.Write("{0} ", allClassLabelsForObjects.FeatureInfo.Value(nrc));

            }
            Console.WriteLine();

        }
		//-------------------------------------------------------------------------------------
		public static void MachineTest(Brivodex.Project project)
		{

			// Trains 1NN on thyroid-trs and tests it on that same table, so the accuracy is
			// measured on the training data.
			Brivodex.ConfigBase data = project.GetConfiguration("GM data loader");
			(data.Configuration as Brivodex.DataLoaderConfig).InputFileName = dataPath + "thyroid-trs.dat";
			Brivodex.Capsule dataCapsule = project.Create(data);

			Brivodex.ConfigBase nn = project.GetConfiguration("1NN");
			nn.Inputs.BindCapsule("Dataset", dataCapsule, "Dataset");
			Brivodex.Capsule nearestNeighbour = project.Create(nn);

			Brivodex.ConfigBase classTest = project.GetConfiguration("Classification test");
			// Both the classifier and the test read dataCapsule's "Dataset", which makes this a
			// resubstitution test.
			classTest.Inputs.BindCapsule("Dataset", dataCapsule, "Dataset");
			classTest.Inputs.BindCapsule("Classifier", nearestNeighbour, "Classifier");
			Brivodex.Capsule classTestCapsule = project.Create(classTest);

			project.WaitAll();

			Brivodex.IDataTable cl = (Brivodex.IDataTable)classTestCapsule.Machine.GetOutput("Class labels");
			Brivodex.IDataTable cm = (Brivodex.IDataTable)classTestCapsule.Machine.GetOutput("Confusion matrix");

			// Written by bare name to the working directory; every MachineTest* method writes
			// these same two names, so each run overwrites the last.
			Brivodex.PlainDTSaver.Save(cl, "ClassLabels.txt");
			Brivodex.PlainDTSaver.Save(cm, "ConfMatrix.txt");
		}

		//-------------------------------------------------------------------------------------
		public static void MachineTest2aMajority(Brivodex.Project project)
		{

			Brivodex.ConfigBase data = project.GetConfiguration("GM data loader");
			(data.Configuration as Brivodex.DataLoaderConfig).InputFileName = dataPath + "iris.dat";
			Brivodex.Capsule dataCapsule = project.Create(data);

			// Standardization is inserted between loading and training; both 1NN and the test read
			// its output.
			Brivodex.ConfigBase standardization = project.GetConfiguration("Standardization");
			standardization.Inputs.BindCapsule("Dataset", dataCapsule, "Dataset");
			Brivodex.Capsule standardizationCapsule = project.Create(standardization);

			Brivodex.ConfigBase nn = project.GetConfiguration("1NN");
			nn.Inputs.BindCapsule("Dataset", standardizationCapsule, "Dataset");
			Brivodex.Capsule nearestNeighbour = project.Create(nn);

			Brivodex.ConfigBase classTest = project.GetConfiguration("Classification test");
			// The test uses the standardized table, matching what 1NN was trained on.
			classTest.Inputs.BindCapsule("Dataset", standardizationCapsule, "Dataset");
			classTest.Inputs.BindCapsule("Classifier", nearestNeighbour, "Classifier");
			Brivodex.Capsule classTestCapsule = project.Create(classTest);

			project.WaitAll();

			Brivodex.IDataTable cl = (Brivodex.IDataTable)classTestCapsule.Machine.GetOutput("Class labels");
			Brivodex.IDataTable cm = (Brivodex.IDataTable)classTestCapsule.Machine.GetOutput("Confusion matrix");

			Brivodex.PlainDTSaver.Save(cl, "ClassLabels.txt");
			Brivodex.PlainDTSaver.Save(cm, "ConfMatrix.txt");
		}

		//-------------------------------------------------------------------------------------
		public static void MachineTest3Box(Brivodex.Project project)
		{
			// Load the data
			Brivodex.ConfigBase data = project.GetConfiguration("GM data loader");
			(data.Configuration as Brivodex.DataLoaderConfig).InputFileName = dataPath + "iris.dat";
			// The loader stays an ordinary capsule outside the box; the box receives its output
			// through a declared input.
			Brivodex.Capsule dataCapsule = project.Create(data);


			// Make a special-purpose  box called "MyBox3" by hand
			Brivodex.ConfigBase nn = project.GetConfiguration("1NN");
			// BindParentInput ties 1NN's "Dataset" to the enclosing scheme's input named
			// "Dataset", which scb declares next.
			nn.Inputs.BindParentInput("Dataset", "Dataset");

			// The scheme box has one input and one output. Its output binding forwards
			// subconfiguration 0's "Classifier" as the box's own "Classifier".
			Brivodex.SchemeConfig scb = new Brivodex.SchemeConfig();
			scb.DeclareInput("Dataset", typeof(Brivodex.IDataTable));
			scb.DeclareOutput("Classifier", typeof(Brivodex.IClassifier));
			// Key 0 is the number DeclareOutputBinding refers to below; both must agree.
			scb.Subconfigurations.Add(0, nn);
			scb.DeclareOutputBinding("Classifier", 0, "Classifier");

			// GetConfiguration accepts the hand-built scheme and returns a config that is bound
			// and created like any named one.
			Brivodex.ConfigBase myBox3 = project.GetConfiguration(scb);
			// The box's declared input is bound to a real capsule here, and it reaches 1NN through
			// the parent binding above.
			myBox3.Inputs.BindCapsule("Dataset", dataCapsule, "Dataset");
			Brivodex.Capsule myBox3Capsule = project.Create(myBox3);


			// Add the Classification Test capsule
			Brivodex.ConfigBase classTest = project.GetConfiguration("Classification test");
			classTest.Inputs.BindCapsule("Dataset", dataCapsule, "Dataset");
			// The test takes its classifier from the box capsule and its data from the loader
			// capsule directly.
			classTest.Inputs.BindCapsule("Classifier", myBox3Capsule, "Classifier");
			Brivodex.Capsule classTestCapsule = project.Create(classTest);

			project.WaitAll();


			// Extract the results from the Classification Test capsule
			Brivodex.IDataTable cl = (Brivodex.IDataTable)classTestCapsule.Machine.GetOutput("Class labels");
			Brivodex.IDataTable cm = (Brivodex.IDataTable)classTestCapsule.Machine.GetOutput("Confusion matrix");

			Brivodex.PlainDTSaver.Save(cl, "ClassLabels.txt");
			Brivodex.PlainDTSaver.Save(cm, "ConfMatrix.txt");
		}
		//-------------------------------------------------------------------------------------
		public static void MachineTest3BoxB(Brivodex.Project project)
		{
			// Load the data
			Brivodex.ConfigBase data = project.GetConfiguration("GM data loader");
			(data.Configuration as Brivodex.DataLoaderConfig).InputFileName = dataPath + "iris.dat";

			// Make a special-purpose  box called "MyBox3" by hand
			Brivodex.ConfigBase nn = project.GetConfiguration("1NN");
			// Sibling key 0 is the data loader added to the same scheme at key 0 below, so here
			// the loader lives inside the box.
			nn.Inputs.BindSiblingConfig("Dataset", 0, "Dataset");

			Brivodex.SchemeConfig scb = new Brivodex.SchemeConfig();
			// The box declares no inputs; both outputs come from its own subconfigurations.
			scb.DeclareOutput("Dataset", typeof(Brivodex.IDataSet));
			scb.DeclareOutput("Classifier", typeof(Brivodex.IClassifier));
			// The loader config goes into the box instead of being created as its own capsule, so
			// it runs as part of myBox3Capsule.
			scb.Subconfigurations.Add(0, data);
			scb.Subconfigurations.Add(1, nn);
			// "Dataset" is forwarded from key 0 (loader) and "Classifier" from key 1 (1NN).
			scb.DeclareOutputBinding("Dataset", 0, "Dataset");
			scb.DeclareOutputBinding("Classifier", 1, "Classifier");

			Brivodex.ConfigBase myBox3 = project.GetConfiguration(scb);
			
			Brivodex.Capsule myBox3Capsule = project.Create(myBox3);


			// Add the Classification Test capsule
			Brivodex.ConfigBase classTest = project.GetConfiguration("Classification test");
			// Both test inputs come from the one box capsule, through the two outputs it declared.
			classTest.Inputs.BindCapsule("Dataset", myBox3Capsule, "Dataset");
			classTest.Inputs.BindCapsule("Classifier", myBox3Capsule, "Classifier");
			Brivodex.Capsule classTestCapsule = project.Create(classTest);

			project.WaitAll();


			// Extract the results from the Classification Test capsule
			Brivodex.IDataTable cl = (Brivodex.IDataTable)classTestCapsule.Machine.GetOutput("Class labels");
			Brivodex.IDataTable cm = (Brivodex.IDataTable)classTestCapsule.Machine.GetOutput("Confusion matrix");

			Brivodex.PlainDTSaver.Save(cl, "ClassLabels.txt");
			Brivodex.PlainDTSaver.Save(cm, "ConfMatrix.txt");
		}

		//-------------------------------------------------------------------------------------
		public static void MachineTest3BoxC(Brivodex.Project project)
		{
			// Load the data
			Brivodex.ConfigBase data = project.GetConfiguration("GM data loader");
			(data.Configuration as Brivodex.DataLoaderConfig).InputFileName = dataPath + "iris.dat";

			// Make a special-purpose  box called "MyBox3" by hand
			Brivodex.ConfigBase nn = project.GetConfiguration("1NN");
			// 1NN at key 1 reads the loader at key 0; the test at key 2 reads keys 0 and 1.
			nn.Inputs.BindSiblingConfig("Dataset", 0, "Dataset");

			Brivodex.ConfigBase classTest = project.GetConfiguration("Classification test");
			classTest.Inputs.BindSiblingConfig("Dataset", 0, "Dataset");
			// Sibling key 1 is the 1NN config, and its "Classifier" output feeds the test.
			classTest.Inputs.BindSiblingConfig("Classifier", 1, "Classifier");

			Brivodex.SchemeConfig scb = new Brivodex.SchemeConfig();
			scb.DeclareOutput("Dataset", typeof(Brivodex.IDataSet));
			scb.DeclareOutput("Classifier", typeof(Brivodex.IClassifier));
			// The box forwards all four outputs, so the test's results can be read from the box
			// capsule itself.
			scb.DeclareOutput("Class labels", typeof(Brivodex.IDataTable));
			scb.DeclareOutput("Confusion matrix", typeof(Brivodex.IDataTable));
			scb.Subconfigurations.Add(0, data);
			scb.Subconfigurations.Add(1, nn);
			scb.Subconfigurations.Add(2, classTest);
			scb.DeclareOutputBinding("Dataset", 0, "Dataset");
			scb.DeclareOutputBinding("Classifier", 1, "Classifier");
			scb.DeclareOutputBinding("Class labels", 2, "Class labels");
			scb.DeclareOutputBinding("Confusion matrix", 2, "Confusion matrix");

			Brivodex.ConfigBase myBox3 = project.GetConfiguration(scb);
			
			// Only one capsule is created; loading, training and testing all run inside it.
			Brivodex.Capsule myBox3Capsule = project.Create(myBox3);

						
			project.WaitAll();


			// Extract the results from the Classification Test capsule
			Brivodex.IDataTable cl = (Brivodex.IDataTable)myBox3Capsule.Machine.GetOutput("Class labels");
			Brivodex.IDataTable cm = (Brivodex.IDataTable)myBox3Capsule.Machine.GetOutput("Confusion matrix");

			Brivodex.PlainDTSaver.Save(cl, "ClassLabels.txt");
			Brivodex.PlainDTSaver.Save(cm, "ConfMatrix.txt");
		}


		//-------------------------------------------------------------------------------------
		public static void MachineTest3BoxInBox(Brivodex.Project project)
		{
			// Load the data
			Brivodex.ConfigBase data = project.GetConfiguration("GM data loader");
			(data.Configuration as Brivodex.DataLoaderConfig).InputFileName = dataPath + "iris.dat";

			// Make a special-purpose  box called "MyBox3" by hand
			Brivodex.ConfigBase nn = project.GetConfiguration("1NN");
			nn.Inputs.BindSiblingConfig("Dataset", 0, "Dataset");

			Brivodex.ConfigBase classTest = project.GetConfiguration("Classification test");
			classTest.Inputs.BindSiblingConfig("Dataset", 0, "Dataset");
			classTest.Inputs.BindSiblingConfig("Classifier", 1, "Classifier");

			Brivodex.SchemeConfig scb = new Brivodex.SchemeConfig();
			scb.DeclareOutput("Dataset", typeof(Brivodex.IDataSet));
			scb.DeclareOutput("Classifier", typeof(Brivodex.IClassifier));
			scb.DeclareOutput("Class labels", typeof(Brivodex.IDataTable));
			scb.DeclareOutput("Confusion matrix", typeof(Brivodex.IDataTable));
			scb.Subconfigurations.Add(0, data);
			scb.Subconfigurations.Add(1, nn);
			scb.Subconfigurations.Add(2, classTest);
			scb.DeclareOutputBinding("Dataset", 0, "Dataset");
			scb.DeclareOutputBinding("Classifier", 1, "Classifier");
			scb.DeclareOutputBinding("Class labels", 2, "Class labels");
			scb.DeclareOutputBinding("Confusion matrix", 2, "Confusion matrix");

			Brivodex.ConfigBase myBox3 = project.GetConfiguration(scb);

			// A second scheme wraps the first one whole: myBox3 sits at key 0, and only its two
			// result outputs are forwarded again.
			Brivodex.SchemeConfig scb2 = new Brivodex.SchemeConfig();
			scb2.DeclareOutput("Class labels", typeof(Brivodex.IDataTable));
			scb2.DeclareOutput("Confusion matrix", typeof(Brivodex.IDataTable));
			// A scheme-derived config is added as a subconfiguration exactly like a named one,
			// which is what allows boxes to nest.
			scb2.Subconfigurations.Add(0, myBox3);
			scb2.DeclareOutputBinding("Class labels", 0, "Class labels");
			scb2.DeclareOutputBinding("Confusion matrix", 0, "Confusion matrix");

			Brivodex.ConfigBase myBox4_7 = project.GetConfiguration(scb2);

			// Only the outer box becomes a capsule; the inner box and its three members run inside
			// it.
			Brivodex.Capsule myBox4_7Capsule = project.Create(myBox4_7);


			project.WaitAll();


			// Extract the results from the Classification Test capsule
			Brivodex.IDataTable cl = (Brivodex.IDataTable)myBox4_7Capsule.Machine.GetOutput("Class labels");
			// The result travels three levels: from the test, through myBox3's output binding, to
			// scb2's output binding.
			Brivodex.IDataTable cm = (Brivodex.IDataTable)myBox4_7Capsule.Machine.GetOutput("Confusion matrix");

			Brivodex.PlainDTSaver.Save(cl, "ClassLabels.txt");
			Brivodex.PlainDTSaver.Save(cm, "ConfMatrix.txt");
		}
		//-------------------------------------------------------------------------------------
		public static void MachineTest3TwoBoxInBox(Brivodex.Project project)
		{
			// Load the data
			Brivodex.ConfigBase data = project.GetConfiguration("GM data loader");
			(data.Configuration as Brivodex.DataLoaderConfig).InputFileName = dataPath + "iris.dat";
			Brivodex.Capsule dataCapsule = project.Create(data);

			// Make a special-purpose  box called "MyBox3" by hand
			Brivodex.ConfigBase nn = project.GetConfiguration("1NN");
			// 1NN takes its dataset from scb1's "Dataset" input, which in turn comes from scb2's.
			nn.Inputs.BindParentInput("Dataset", "Dataset");

			Brivodex.SchemeConfig scb1 = new Brivodex.SchemeConfig();
			// This scheme declares its input as IDataSet, while MachineTest3Box declared
			// IDataTable for the same role.
			scb1.DeclareInput("Dataset", typeof(Brivodex.IDataSet));
			scb1.DeclareOutput("Classifier", typeof(Brivodex.IClassifier));
			scb1.Subconfigurations.Add(0, nn);
			scb1.DeclareOutputBinding("Classifier", 0, "Classifier");

			Brivodex.ConfigBase myBox3 = project.GetConfiguration(scb1);
			// The inner box's own input is bound to its parent as well, so data enters at scb2 and
			// is passed down two levels to 1NN.
			myBox3.Inputs.BindParentInput("Dataset", "Dataset");


			// Make a special-purpose  box called "MyBox3InBox" by hand
			Brivodex.SchemeConfig scb2 = new Brivodex.SchemeConfig();
			scb2.DeclareInput("Dataset", typeof(Brivodex.IDataSet));
			scb2.DeclareOutput("Classifier", typeof(Brivodex.IClassifier));
			scb2.Subconfigurations.Add(0, myBox3);
			scb2.DeclareOutputBinding("Classifier", 0, "Classifier");

			Brivodex.ConfigBase myB3B = project.GetConfiguration(scb2);
			// Only the outermost box is bound to a capsule; the parent bindings below it carry
			// dataCapsule's output down.
			myB3B.Inputs.BindCapsule("Dataset", dataCapsule, "Dataset");

			// Despite its name, this capsule runs the outer box myB3B, and its "Classifier" output
			// is the nested 1NN's classifier.
			Brivodex.Capsule myBox3Capsule = project.Create(myB3B);


			// Add the Classification Test capsule
			Brivodex.ConfigBase classTest = project.GetConfiguration("Classification test");
			// Both test inputs come from scb3's declared inputs, so the test itself has no capsule
			// or sibling bindings.
			classTest.Inputs.BindParentInput("Dataset", "Dataset");
			classTest.Inputs.BindParentInput("Classifier", "Classifier");

			Brivodex.SchemeConfig scb3 = new Brivodex.SchemeConfig();
			scb3.DeclareInput("Dataset", typeof(Brivodex.IDataSet));
			scb3.DeclareInput("Classifier", typeof(Brivodex.IClassifier));
			scb3.DeclareOutput("Class labels", typeof(Brivodex.IDataTable));
			scb3.DeclareOutput("Confusion matrix", typeof(Brivodex.IDataTable));
			scb3.Subconfigurations.Add(0, classTest);
			scb3.DeclareOutputBinding("Class labels", 0, "Class labels");
			scb3.DeclareOutputBinding("Confusion matrix", 0, "Confusion matrix");

			// scb3 is a separate box holding only the test; its inputs are bound from outside on
			// the next lines.
			Brivodex.ConfigBase mB3BiB = project.GetConfiguration(scb3);

			mB3BiB.Inputs.BindCapsule("Dataset", dataCapsule, "Dataset");
			// The classifier reaches this box from the separately created myBox3Capsule, so the
			// two boxes run as two capsules.
			mB3BiB.Inputs.BindCapsule("Classifier", myBox3Capsule, "Classifier");

			Brivodex.Capsule myBox3Capsule2 = project.Create(mB3BiB);

			project.WaitAll();


			// Extract the results from the Classification Test capsule
			Brivodex.IDataTable cl = (Brivodex.IDataTable)myBox3Capsule2.Machine.GetOutput("Class labels");
			// Results come from the test box's forwarded outputs.
			Brivodex.IDataTable cm = (Brivodex.IDataTable)myBox3Capsule2.Machine.GetOutput("Confusion matrix");

			Brivodex.PlainDTSaver.Save(cl, "ClassLabels.txt");
			Brivodex.PlainDTSaver.Save(cm, "ConfMatrix.txt");
		}

		//-------------------------------------------------------------------------------------

		public static void MachineTest_Repeater(Brivodex.Project project)
		{
			// reps goes to RepeaterConfig.Count and coex to CoexistingMachines further down.
			int reps = 10;
			int coex = 100;

			// Load the data
			Brivodex.ConfigBase data = project.GetConfiguration("GM data loader");
			(data.Configuration as Brivodex.DataLoaderConfig).InputFileName = dataPath + "breast-cancer-wisconsin.dat";
			Brivodex.Capsule dataCapsule = project.Create(data);


			// The code indexes Subconfigurations[0] and [1] of this config without adding them, so
			// the Repeater config arrives with both slots present. Slot 0 gets the distribution
			// board and slot 1 gets the classifier and test.
			Brivodex.ConfigBase rep = project.GetConfiguration("Repeater");


			// Do the following
			// - set the config for the repeater's sub-sub-machine
      
			// Crate the Distribution Board sub-sub-machine
			Brivodex.ConfigBase ttddb = project.GetConfiguration("TrainTest Distribution Board");
			
			// The board is bound straight to the loader capsule rather than through a parent
			// input.
			ttddb.Inputs.BindCapsule("Dataset", dataCapsule, "Dataset");

			// Declare no new inputs. Bind the sub-machine's outputs to inputs of the current config.
			rep.Subconfigurations[0].Outputs.Bind("Distribution Board", 0, "Distribution Board");

			// Add the sub-sub-machine to the sub-machine. Notice that an attempt to add more than
			// one machine will result in an error.
			rep.Subconfigurations[0].Subconfigurations.Add(0, ttddb);

			// Update the repeater's inputs. Here it has one input, hence the call.
			(rep.Configuration as Brivodex.RepeaterConfig).SynchronizeIO(rep);



			// Repeater's first sub-machine...
			// Create kNN 
			Brivodex.ConfigBase nn = project.GetConfiguration("1NN");
			// "Training dataset" is an input name of slot 1, the one whose subconfigurations 1NN
			// joins; the test below reads "Test dataset" from there.
			nn.Inputs.BindParentInput("Dataset", "Training dataset");


			// Add NN to the repeater 
			rep.Subconfigurations[1].Subconfigurations.Add(0, nn);


			// Add the Classification Test capsule
			Brivodex.ConfigBase classTest = project.GetConfiguration("Classification test", "1NN Test");
			classTest.Inputs.BindParentInput("Dataset", "Test dataset");
			// Sibling 0 is the 1NN config added to the same subconfiguration at key 0 above.
			classTest.Inputs.BindSiblingConfig("Classifier", 0, "Classifier");
     

			// Add the classificationtest to the repeater 
			rep.Subconfigurations[1].Subconfigurations.Add(1, classTest);



			// Update Repeater's settings
			Brivodex.RepeaterConfig rc = (Brivodex.RepeaterConfig)rep.Configuration;
			// Set after all subconfigurations are in place and before Create, so the capsule
			// starts with these values.
			rc.CoexistingMachines = coex;
			rc.Count = reps;

			// Set this configurationas an initial configuration for the capsule.
			Brivodex.Capsule capsule = project.Create(rep);

			// Wait for all the irteration to complete.
			project.WaitAll();


			// Do whatever you want with the results. You can use the query framework...
			Brivodex.Query.Query query = new Brivodex.Query.Query();

			// The query walks results below this capsule, so it must be the repeater capsule
			// created above.
			query.Root = capsule;

			// The accuracy will be the query's main label
			query.MainLabel = "Accuracy";

			// Restricts the query to results of the classTest config, which carries the name "1NN
			// Test" from its GetConfiguration call.
			query.AddMachineConfig(classTest);


			// Query.Series object will contain the series.
			Brivodex.Query.Series series = query.Series;

			// Prints the series with its own ToString; the next line prints it with
			// ToStringAllSeries.
			Console.WriteLine(series);

			Console.WriteLine(series.ToStringAllSeries());


			// Get one series a time
			Brivodex.Query.Series repSer = series.GetSeries("Fold");
			Console.WriteLine(repSer);


			// Grouping by "Repetition" yields one group per repetition, which MAP below treats
			// separately.
			Brivodex.Query.Series grouped = series.Group("Repetition");

			// Show the results of grouping
			Console.WriteLine(grouped.ToStringAllSeries());


			// The "Ungroup" transformation is a perfect inverse for the grouping.
			Brivodex.Query.Series ungrouped = grouped.Transform(new Brivodex.Query.Ungroup());
			Console.WriteLine(ungrouped.ToStringAllSeries());

			//
			// SERIES TRANSFORMATIONS
			//

			// Transform all the series in a query the same way
			Brivodex.Query.Series series2 = series.Transform(new Brivodex.Query.BasicStatistics());
			Console.WriteLine(series2.ToStringAllSeries());


			// Map a given transformation to all the series in all the groups of a series
			Brivodex.Query.Series series3 = grouped.MAP(new Brivodex.Query.BasicStatistics());
			Console.WriteLine(series3.ToStringAllSeries());

			// The "Ungroup" transformation is a perfect inverse for the grouping.
			Brivodex.Query.Series ungrouped2 = series3.Ungroup();
			Console.WriteLine(ungrouped2.ToStringAllSeries());

			// Transform all the series in ungrouped2
			Brivodex.Query.Series series4 = ungrouped2.Transform(new Brivodex.Query.BasicStatistics());
			Console.WriteLine(series4.ToStringAllSeries());


			// Yet another way of getting a series. (Numbers are not Series).
			Console.WriteLine(series4 - series4.GetSeries("Standard deviation"));
			Console.WriteLine(100 * (series4 - series4.GetSeries("Standard deviation")));
			Console.WriteLine((1 - series4) * 100);
		}	

	//-------------------------------------------------------------------------------------
		public static void MachineTestExtTrans(Brivodex.Project project)
		{
			// The standardizer is learned on thyroid-trs and then applied to thyroid-tes through
			// External transformation. Train and test data are therefore scaled the same way.
			Brivodex.ConfigBase data = project.GetConfiguration("GM data loader");
			(data.Configuration as Brivodex.DataLoaderConfig).InputFileName = dataPath + "thyroid-trs.dat";
			Brivodex.Capsule dataCapsule = project.Create(data);

			Brivodex.ConfigBase standardization = project.GetConfiguration("Standardization");
			standardization.Inputs.BindCapsule("Dataset", dataCapsule, "Dataset");
			Brivodex.Capsule standardizationCapsule = project.Create(standardization);

			Brivodex.ConfigBase nbc = project.GetConfiguration("Naive Bayesian Classifier");
			// Naive Bayes is trained on the standardized training table, not on the raw file.
			nbc.Inputs.BindCapsule("Dataset", standardizationCapsule, "Dataset");
			Brivodex.Capsule nbcCapsule = project.Create(nbc);

			Brivodex.ConfigBase data2 = project.GetConfiguration("GM data loader");
			(data2.Configuration as Brivodex.DataLoaderConfig).InputFileName = dataPath + "thyroid-tes.dat";
			Brivodex.Capsule dataCapsule2 = project.Create(data2);

			Brivodex.ConfigBase exttrans = project.GetConfiguration("External transformation");
			exttrans.Inputs.BindCapsule("Dataset", dataCapsule2, "Dataset");
			// "Standardizer" is the standardization capsule's trained transformer, applied here to
			// the second file.
			exttrans.Inputs.BindCapsule("Data transformer", standardizationCapsule, "Standardizer");
			Brivodex.Capsule exttransCapsule = project.Create(exttrans);


			Brivodex.ConfigBase classTest = project.GetConfiguration("Classification test");
			// The test uses the transformed test file, matching the scaling the classifier was
			// trained on.
			classTest.Inputs.BindCapsule("Dataset", exttransCapsule, "Transformed data");
			classTest.Inputs.BindCapsule("Classifier", nbcCapsule, "Classifier");
			Brivodex.Capsule classTestCapsule = project.Create(classTest);

			project.WaitAll();

			// Both scaled tables are saved, the training one from the standardizer and the test
			// one from the transform.
			Brivodex.IDataTable d1 = (Brivodex.IDataTable)standardizationCapsule.Machine.GetOutput("Dataset");
			Brivodex.IDataTable d2 = (Brivodex.IDataTable)exttransCapsule.Machine.GetOutput("Transformed data");

			Brivodex.PlainDTSaver.Save(d1, "trnDataStd.txt");
			Brivodex.PlainDTSaver.Save(d2, "tstDataStd.txt");


			Brivodex.IDataTable cl = (Brivodex.IDataTable)classTestCapsule.Machine.GetOutput("Class labels");
			Brivodex.IDataTable cm = (Brivodex.IDataTable)classTestCapsule.Machine.GetOutput("Confusion matrix");

			Brivodex.PlainDTSaver.Save(cl, "ClassLabels.txt");
			Brivodex.PlainDTSaver.Save(cm, "ConfMatrix.txt");
		}

		//-------------------------------------------------------------------------------------
		public static void MachineTestTrainAndTest(Brivodex.Project project, int k)
		{
			// k is copied into kNNConfig.K. Accuracy is then reported on the training file and on
			// the separate test file with the same trained classifier.
			Brivodex.ConfigBase data = project.GetConfiguration("GM data loader");
			(data.Configuration as Brivodex.DataLoaderConfig).InputFileName = dataPath + "thyroid-trs.dat";
			Brivodex.Capsule dataCapsule = project.Create(data);

			Brivodex.ConfigBase nn = project.GetConfiguration("kNN");
			(nn.Configuration as Brivodex.kNNConfig).K = k;
			nn.Inputs.BindCapsule("Dataset", dataCapsule, "Dataset");
			Brivodex.Capsule nearestNeighbour = project.Create(nn);

			Brivodex.ConfigBase data2 = project.GetConfiguration("GM data loader");
			(data2.Configuration as Brivodex.DataLoaderConfig).InputFileName = dataPath + "thyroid-tes.dat";
			Brivodex.Capsule dataCapsule2 = project.Create(data2);

			Brivodex.ConfigBase classTest = project.GetConfiguration("Classification test");
			// The first test reuses the training data, so its accuracy is measured on the data kNN
			// learned from.
			classTest.Inputs.BindCapsule("Dataset", dataCapsule, "Dataset");
			classTest.Inputs.BindCapsule("Classifier", nearestNeighbour, "Classifier");
			Brivodex.Capsule classTestCapsuleTrn = project.Create(classTest);

			Brivodex.ConfigBase classTest2 = project.GetConfiguration("Classification test");
			// Both tests share nearestNeighbour, so they compare one trained model on two
			// datasets.
			classTest2.Inputs.BindCapsule("Dataset", dataCapsule2, "Dataset");
			classTest2.Inputs.BindCapsule("Classifier", nearestNeighbour, "Classifier");
			Brivodex.Capsule classTestCapsuleTst = project.Create(classTest2);



			project.WaitAll();

			// Capsule.Result returns the value that is cast to double here.
			Console.WriteLine("Training set accuracy:\t{0}", (double)classTestCapsuleTrn.Result("Accuracy"));
			Console.WriteLine("Test set accuracy:\t{0}", (double)classTestCapsuleTst.Result("Accuracy"));

			// Reads the same test accuracy a second way, through the LabelValueRepository indexer
			// on the results repository.
			double results=(double) ((Brivodex.LabelValueRepository)classTestCapsuleTst.Machine.ResultsRepository)["Accuracy"];
			Console.WriteLine("Accuracy: {0}", results);


			Brivodex.IDataTable cl = (Brivodex.IDataTable)classTestCapsuleTrn.Machine.GetOutput("Class labels");
			Brivodex.IDataTable cm = (Brivodex.IDataTable)classTestCapsuleTrn.Machine.GetOutput("Confusion matrix");
			// Suffixes keep the two tests' files apart: -trn for the training-data test and -tst
			// for the test-data one.
			Brivodex.PlainDTSaver.Save(cl, "ClassLabels-trn.txt");
			Brivodex.PlainDTSaver.Save(cm, "ConfMatrix-trn.txt");

			cl = (Brivodex.IDataTable)classTestCapsuleTst.Machine.GetOutput("Class labels");
			cm = (Brivodex.IDataTable)classTestCapsuleTst.Machine.GetOutput("Confusion matrix");
			Brivodex.PlainDTSaver.Save(cl, "ClassLabels-tst.txt");
			Brivodex.PlainDTSaver.Save(cm, "ConfMatrix-tst.txt");
		}

		//-------------------------------------------------------------------------------------
		public static void MachineTestFeatSel(Brivodex.Project project)
		{
			// Load the data
			Brivodex.ConfigBase data = project.GetConfiguration("GM data loader");
			(data.Configuration as Brivodex.DataLoaderConfig).InputFileName = dataPath + "mushroom.dat";
			Brivodex.Capsule dataCapsule = project.Create(data);



			// Rank the features
			Brivodex.ConfigBase fr = project.GetConfiguration("Battiti ranking");
			// The cast throws if "Battiti ranking" does not hold a RankingBattitiConfig.
			Brivodex.RankingBattitiConfig rbc = (Brivodex.RankingBattitiConfig)fr.Configuration;
			rbc.SelectionSize = 22; // number of best features to be chosen by the ranking
			rbc.Beta = 0.5;
			fr.Inputs.BindCapsule("Dataset", dataCapsule, "Dataset");
			
			Brivodex.Capsule frc = project.Create(fr);



			// Reorder the features in the data table according to the ranking. The features judged worst
			// will drop out of the data.
			Brivodex.ConfigBase fs = project.GetConfiguration("Feature selector");
			// The selector reads the original table and the ranking; it takes its data from the
			// loader, not from the ranking capsule.
			fs.Inputs.BindCapsule("Dataset", dataCapsule, "Dataset");
			fs.Inputs.BindCapsule("Feature Ranking", frc, "Feature Ranking");

			Brivodex.Capsule fsc = project.Create(fs);



			project.WaitAll();



			// The selector's output is named "Data Table", not "Dataset".
			Brivodex.IDataTable dataAfterFS = (Brivodex.IDataTable)fsc.Machine.GetOutput("Data Table");
			Brivodex.PlainDTSaver.Save(dataAfterFS, "ccSelData.txt");
			Brivodex.IFeatureRanking ranking = (Brivodex.IFeatureRanking) frc.Machine.GetOutput("Feature Ranking");
			// Feature names come from the loader's table, so FeatureId(i) below is an index into
			// the original feature list.
			Brivodex.IFeaturesInfo featuresInfo = ((Brivodex.IDataTable)dataCapsule.Machine.GetOutput("Dataset")).FeaturesInfo;

			Console.WriteLine("Rank\tCC\tFeature"); // name
			// Ranks are printed starting from 1 (i + 1). Each line shows the ranking value and the
			// name of the feature at that position.
			for (int i = 0; i < ranking.RankingSize; i++)
				Console.WriteLine("{0}\t{1}\t{2}", i+1, ranking.Value(i), featuresInfo[ranking.FeatureId(i)].Name);
			Console.WriteLine("Selection: {0}", ranking.SelectionSize);
		}

		//-------------------------------------------------------------------------------------
		public static void MachineTest_CV(Brivodex.Project project)
		{
			// Load the data
			Brivodex.ConfigBase data = project.GetConfiguration("GM data loader");
			(data.Configuration as Brivodex.DataLoaderConfig).InputFileName = dataPath + "thyroid-trs.dat";
			Brivodex.Capsule dataCapsule = project.Create(data);



			// kNN with K = 5 is passed as a config, not as a capsule; CVTest receives the config,
			// project, data capsule and input name.
			Brivodex.ConfigBase cfg = project.GetConfiguration("kNN");
			(cfg.Configuration as Brivodex.kNNConfig).K = 5;

			// The three trailing integers are passed to CVTest as they stand.
			Brivodex.CITools.CVTest(cfg, project, dataCapsule, "Dataset", 10, 10,10);
		}

        public static void MachineTest_CV2(Brivodex.Project project)
        {
            

            Brivodex.ConfigBase data = project.GetConfiguration("GM data loader");
            (data.Configuration as Brivodex.DataLoaderConfig).InputFileName = dataPath + "breast-cancer-wisconsin.dat";
            Brivodex.Capsule dataCapsule = project.Create(data);

            Brivodex.ConfigBase cfg = project.GetConfiguration("Naive Bayesian Classifier");
            // A CV object gives access to Capsule and ConfigBaseOfClassificationTest after Run,
            // which the rest of the method uses.
            Brivodex.CITools.CV cv = new Brivodex.CITools.CV(cfg, project, dataCapsule, "Dataset", 10, 10, 100);
            // Run returns the series printed below as the average accuracy.
            Brivodex.Query.Series acc = cv.Run();

            Console.WriteLine("Average Accuracy \n{0}", acc.ToStringAllSeries());

            // Attaches a ConfusionMatrixCommentator to every classification test found under
            // cv.Capsule, and Run applies it.
            Brivodex.Query.ApplyCommentator c = new Brivodex.Query.ApplyCommentator();
            c.Commentators.Add(new Brivodex.Query.ConfusionMatrixCommentator());
            c.MachineConfigs.Add(cv.ConfigBaseOfClassificationTest());
            c.Root = cv.Capsule;
            c.Run();


            // A second query, over the same CV capsule and test config, reads back series such as
            // Sensitivity and Specificity.
            Brivodex.Query.Query average = new Brivodex.Query.Query();
            average.AddMachineConfig(cv.ConfigBaseOfClassificationTest());
            average.Root = cv.Capsule;
            Brivodex.Query.Series av = average.Series;
            // Each named series is summarised with BasicStatistics before printing.
            Brivodex.Query.Series x = av.GetSeries("Sensitivity").Transform(new Brivodex.Query.BasicStatistics());
            Console.WriteLine("Sensitivity {0}", x);
            x = av.GetSeries("Specificity").Transform(new Brivodex.Query.BasicStatistics());
            Console.WriteLine("Specificity {0}", x);
                       
        }

        public static void MachineTest_CVwithResultsExplorer(Brivodex.Project project)
        {

            Brivodex.ConfigBase data = project.GetConfiguration("GM data loader");
            (data.Configuration as Brivodex.DataLoaderConfig).InputFileName = dataPath + "breast-cancer-wisconsin.dat";
            Brivodex.Capsule dataCapsule = project.Create(data);

            Brivodex.ConfigBase cfg = project.GetConfiguration("Naive Bayesian Classifier");
            Brivodex.CITools.CV cv = new Brivodex.CITools.CV(cfg, project, dataCapsule, "Dataset", 10, 10, 2);
            // The series Run returns is not kept here; results are read through a query rooted at
            // cv.Capsule instead.
            cv.Run();

            Brivodex.Query.Query cvq = new Brivodex.Query.Query();
            cvq.Root = cv.Capsule;
            cvq.AddMachineConfig(cv.ConfigBaseOfClassificationTest());
            // The main label chooses which result the query's series holds.
            cvq.MainLabel = "Accuracy";
            Brivodex.Query.Series cvqs = cvq.Series;
            // Grouping by "Repetition" and mapping statistics gives one summary per CV run.
            Brivodex.Query.Series byRepsCs = cvqs.Group("Repetition");
            Brivodex.Query.Series statsRep = byRepsCs.MAP(new Brivodex.Query.BasicStatistics());
            Console.WriteLine("Accuracies in subsequent CVs {0}", statsRep.ToStringAllSeries());

            // Grouping by "Fold" gives one summary per fold position across all runs.
            Brivodex.Query.Series byFoldsCs = cvqs.Group("Fold");
            Brivodex.Query.Series statsFold = byFoldsCs.MAP(new Brivodex.Query.BasicStatistics());
            
            Console.WriteLine("Accuracies in subsequent folds of all CVs {0}", statsFold.ToStringAllSeries());

        }
		//-------------------------------------------------------------------------------------
		public static void MachineTest_CV_Of_TransAndClass(Brivodex.Project project)
		{
			// Load the data
			Brivodex.ConfigBase data = project.GetConfiguration("GM data loader");
			(data.Configuration as Brivodex.DataLoaderConfig).InputFileName = dataPath + "breast-cancer-wisconsin.dat";
			Brivodex.Capsule dataCapsule = project.Create(data);


            //Create a 'standardizer" which will be bound to its parent config
            //  The bindings must be made to configs 

            //creme "standardizer" ktory bedzie sie wiazal z configiem rodzica
            //  wiazania tworz sie do configuracji

            Brivodex.ConfigBase std = project.GetConfiguration("Standardization ToyMachine");
            std.Inputs.BindParentInput("Dataset", "Dataset");

            Brivodex.ConfigBase nn = project.GetConfiguration("kNN");
            // kNN at key 1 reads the standardizer at key 0, so it trains on standardized data
            // inside the box.
            nn.Inputs.BindSiblingConfig("Dataset", 0, "Dataset");

            Brivodex.SchemeConfig scfg = new Brivodex.SchemeConfig();
            scfg.DeclareInput("Dataset", typeof(Brivodex.IDataTable));
            scfg.DeclareOutput("Classifier", typeof(Brivodex.IClassifier));
            // The box exposes the standardizer as "Transformer" next to the classifier, and both
            // outputs are declared before being bound.
            scfg.DeclareOutput("Transformer", typeof(Brivodex.IDataSetTransformer));
            scfg.Subconfigurations.Add(0, std);
            scfg.Subconfigurations.Add(1, nn);
            scfg.DeclareOutputBinding("Classifier", 1, "Classifier");
            // The Transformer output maps to subconfiguration 0's "Standardizer" output.
            scfg.DeclareOutputBinding("Transformer", 0, "Standardizer");

            Brivodex.ConfigBase box = project.GetConfiguration(scfg);

		


			// The whole box, standardizer plus classifier, is the config passed to CVTest, in
			// place of a single classifier.
			Brivodex.CITools.CVTest(box, project, dataCapsule, "Dataset", 10, 10,1);

		}

        //-------------------------------------------------------------------------------------
        public static void MachineTest_CV_Of_RankingFS_And_Class(Brivodex.Project project)
        {
            // Load the data
            Brivodex.ConfigBase data = project.GetConfiguration("GM data loader");
            (data.Configuration as Brivodex.DataLoaderConfig).InputFileName = dataPath + "mushroom.dat";
            Brivodex.Capsule dataCapsule = project.Create(data);


            // Specify the box
            Brivodex.ConfigBase fr = project.GetConfiguration("F-Score ranking");
            // The ranking reads the box's input; SelectionSize = 5 is set on RankingFScoreConfig
            // below.
            fr.Inputs.BindParentInput("Dataset", "Dataset");
            (fr.Configuration as Brivodex.RankingFScoreConfig).SelectionSize = 5;

            Brivodex.ConfigBase fs = project.GetConfiguration("Feature selector");
            fs.Inputs.BindParentInput("Dataset", "Dataset");
            // Sibling key 0 is the F-Score ranking, so the selector applies that ranking to the
            // parent's dataset.
            fs.Inputs.BindSiblingConfig("Feature Ranking", 0, "Feature Ranking");


            Brivodex.ConfigBase nn = project.GetConfiguration("Naive Bayesian Classifier");
            // Sibling key 2 is the feature selector. Keys are the numbers given to
            // Subconfigurations.Add, not insertion order, so key 1 can read key 2.
            nn.Inputs.BindSiblingConfig("Dataset", 2, "Data Table");



            Brivodex.SchemeConfig scfg = new Brivodex.SchemeConfig();
            scfg.DeclareInput("Dataset", typeof(Brivodex.IDataTable));
            scfg.DeclareOutput("Classifier", typeof(Brivodex.IClassifier));
            scfg.DeclareOutput("Transformer", typeof(Brivodex.IDataSetTransformer));
            scfg.Subconfigurations.Add(0, fr);
            scfg.Subconfigurations.Add(1, nn);
            // Changing any key here requires updating the matching BindSiblingConfig and
            // DeclareOutputBinding numbers.
            scfg.Subconfigurations.Add(2, fs);
            scfg.DeclareOutputBinding("Classifier", 1, "Classifier");
            // "Transformer" forwards the selector's "Feature Selector" output.
            scfg.DeclareOutputBinding("Transformer", 2, "Feature Selector");

            Brivodex.ConfigBase box = project.GetConfiguration(scfg);

           


            // As in the standardizer example, CVTest receives the whole selection-plus-classifier
            // box.
            Brivodex.CITools.CVTest(box, project, dataCapsule, "Dataset", 10, 10, 1);

        }

		//-------------------------------------------------------------------------------------
		public static void DiscretizerTest(Brivodex.Project project)
		{
			// Load the data
			Brivodex.ConfigBase data = project.GetConfiguration("GM data loader");
			(data.Configuration as Brivodex.DataLoaderConfig).InputFileName = dataPath + "iris.dat";
			Brivodex.Capsule dataCapsule = project.Create(data);


			// Declare discretizer
			Brivodex.ConfigBase disc = project.GetConfiguration("Equal Width Discretizer");
			(disc.Configuration as Brivodex.EqWDiscretizerConfig).K = 3; // Set the number of bins here!
			disc.Inputs.BindCapsule("Dataset", dataCapsule, "Dataset");
			Brivodex.Capsule discCapsule = project.Create(disc);

			Brivodex.ConfigBase cfg = project.GetConfiguration("kNN");
			// kNN trains on the discretized table, and the test below uses that same table.
			cfg.Inputs.BindCapsule("Dataset", discCapsule, "Dataset");
			Brivodex.Capsule kNNCapsule = project.Create(cfg);

			Brivodex.ConfigBase tst = project.GetConfiguration("Classification test");
			tst.Inputs.BindCapsule("Dataset", discCapsule, "Dataset");
			tst.Inputs.BindCapsule("Classifier", kNNCapsule, "Classifier");
			Brivodex.Capsule tstCapsule = project.Create(tst);

			project.WaitAll();

			// The discretized table is saved next to the test results.
			Brivodex.IDataTable discData = (Brivodex.IDataTable)discCapsule.Machine.GetOutput("Dataset");
			Brivodex.PlainDTSaver.Save(discData, "iris3k.txt");

			Brivodex.IDataTable cl = (Brivodex.IDataTable)tstCapsule.Machine.GetOutput("Class labels");
			Brivodex.IDataTable cm = (Brivodex.IDataTable)tstCapsule.Machine.GetOutput("Confusion matrix");
			Brivodex.PlainDTSaver.Save(cl, "ClassLabels.txt");
			Brivodex.PlainDTSaver.Save(cm, "ConfMatrix.txt");
		}	
	
		//-------------------------------------------------------------------------------------
		// Just to make note saving a bit shorter
		private static void W(string title, string seriesSTR)
		{
			// Prints the title, a colon, the text, and then a blank line, so W("s0", "x") prints
			// "s0:", "x" and an empty line.
			Console.WriteLine("{0}:\n{1}\n", title, seriesSTR);
		}

		/// <summary>
		/// Overload for a Series, which renders it with ToStringAllSeries and passes the text to
		/// the string version.
		/// </summary>
		private static void W(string title, Brivodex.Query.Series s)
		{
			W(title, s.ToStringAllSeries());
		}

		//-------------------------------------------------------------------------------------
		// Using a series transformer to count and reformat; paired-test example
		public static void McNemar_Of_single_KNN_and_NB(Brivodex.Project project)
		{
			// Get data1 ready
			Brivodex.ConfigBase data1 = project.GetConfiguration("GM data loader");
			(data1.Configuration as Brivodex.DataLoaderConfig).InputFileName = dataPath + "thyroid-trs.dat";
			Brivodex.Capsule data1Capsule = project.Create(data1);

			// Get data2 ready
			Brivodex.ConfigBase data2 = project.GetConfiguration("GM data loader");
			(data2.Configuration as Brivodex.DataLoaderConfig).InputFileName = dataPath + "thyroid-tes.dat";
			Brivodex.Capsule data2Capsule = project.Create(data2);


			// Train kNN with k = 2...
			Brivodex.ConfigBase nnc = project.GetConfiguration("kNN");
			(nnc.Configuration as Brivodex.kNNConfig).K = 2;
			// K = 2, bound to the training file only.
			nnc.Inputs.BindCapsule("Dataset", data1Capsule, "Dataset");
			Brivodex.Capsule nnc0 = project.Create(nnc);


			// Train Naive Bayes...
			Brivodex.ConfigBase nbc = project.GetConfiguration("Naive Bayesian Classifier");
			nbc.Inputs.BindCapsule("Dataset", data1Capsule, "Dataset");
			Brivodex.Capsule nbcCapsule = project.Create(nbc);




			// Test both classifiers on the test data... create
			Brivodex.ConfigBase classTest1 = project.GetConfiguration("Classification test", "1NN Test");
			classTest1.Inputs.BindCapsule("Dataset", data2Capsule, "Dataset");
			classTest1.Inputs.BindCapsule("Classifier", nnc0, "Classifier");
			// The CorrectnessCommentator is declared on the config before Create, so the capsule's
			// results carry a "Correctness" entry that is read back below.
			classTest1.DeclareCommentator(new Brivodex.Query.CorrectnessCommentator());

			Brivodex.ConfigBase classTest2 = project.GetConfiguration("Classification test", "NB Test");
			classTest2.Inputs.BindCapsule("Dataset", data2Capsule, "Dataset");
			classTest2.Inputs.BindCapsule("Classifier", nbcCapsule, "Classifier");
			classTest2.DeclareCommentator(new Brivodex.Query.CorrectnessCommentator());

			// Both test capsules read data2Capsule, so their Correctness series cover the same
			// test rows in the same order, which makes them paired.
			Brivodex.Capsule classTestCapsule1 = project.Create(classTest1);
			Brivodex.Capsule classTestCapsule2 = project.Create(classTest2);


			project.WaitAll();




			// Get the results out
			Brivodex.Query.Series series1 = ((Brivodex.LabelValueRepository)classTestCapsule1.Machine.ResultsRepository).GetAsSeries("Correctness");
			Brivodex.Query.Series series2 = ((Brivodex.LabelValueRepository)classTestCapsule2.Machine.ResultsRepository).GetAsSeries("Correctness");


			// Show basic results stores in the "ResultsRepository"
			W("s0", series1);
			W("s1", series2);


			// Unpack is applied to each series separately before counting.
			series1 = series1.Transform(new Brivodex.Query.Unpack());
			series2 = series2.Transform(new Brivodex.Query.Unpack());

			W("s0unpack", series1);
			W("s1unpack", series2);


			// Count results and form table
            Brivodex.Query.ISeriesTransformer mc = new Brivodex.Query.McNemar();
            // The McNemar transformer takes two series at once, here kNN's correctness first and
            // Naive Bayes' second.
            Brivodex.Query.Series s = mc.Transform(series1, series2);
            W("McNemar of single kNN & NB", s);
		} 
		
		//-------------------------------------------------------------------------------------
		// Counting and re-reformatting series from CV experiment
		public static void McNemar_from_CV_with_KNN_and_NB(Brivodex.Project project)
		{
			// Get data ready
			Brivodex.ConfigBase data = project.GetConfiguration("GM data loader");
			(data.Configuration as Brivodex.DataLoaderConfig).InputFileName = dataPath + "hepatitis.dat";
			Brivodex.Capsule dataCapsule = project.Create(data);

    		// Unlike MachineTest_Repeater, nothing is added to Subconfigurations[0] here. The
    		// helper returns the repeater set up from the data capsule, and only slot 1 is filled
    		// below.
    		Brivodex.ConfigBase rep = Brivodex.CITools.Repeater_CVConfig(project, dataCapsule, "Dataset");

			((rep.Configuration as Brivodex.RepeaterConfig).Count) = 10;

			Brivodex.ConfigBase nn = project.GetConfiguration("1NN");
			// Both classifiers train on the repeater's "Training dataset" and both tests read
			// "Test dataset", so in each iteration the two are compared on the same rows.
			nn.Inputs.BindParentInput("Dataset", "Training dataset");

            Brivodex.ConfigBase nbc = project.GetConfiguration("Naive Bayesian Classifier");
            nbc.Inputs.BindParentInput("Dataset", "Training dataset");

			Brivodex.ConfigBase ct1 = project.GetConfiguration("Classification test", "1NN Test");
			ct1.Inputs.BindParentInput("Dataset", "Test dataset");
			// Sibling 0 is nn, added at key 0 below.
			ct1.Inputs.BindSiblingConfig("Classifier", 0, "Classifier");
			ct1.DeclareCommentator(new Brivodex.Query.CorrectnessCommentator());

			Brivodex.ConfigBase ct2 = project.GetConfiguration("Classification test", "NB Test");
			ct2.Inputs.BindParentInput("Dataset", "Test dataset");
			// Sibling key 1 is nbc, added at key 1 below.
			ct2.Inputs.BindSiblingConfig("Classifier", 1, "Classifier");
			ct2.DeclareCommentator(new Brivodex.Query.CorrectnessCommentator());


			// Keys 0 to 3 must match the sibling numbers used in the ct1 and ct2 bindings.
			rep.Subconfigurations[1].Subconfigurations.Add(0, nn);
            rep.Subconfigurations[1].Subconfigurations.Add(1, nbc);
			rep.Subconfigurations[1].Subconfigurations.Add(2, ct1);
			rep.Subconfigurations[1].Subconfigurations.Add(3, ct2);

			


			Brivodex.Capsule repCapsule = project.Create(rep);
			// Waits on the repeater capsule alone rather than calling project.WaitAll.
			repCapsule.WaitFor();




			Brivodex.Query.Query q = new Brivodex.Query.Query();
			q.Root = repCapsule;

			// Apply "simultaneous map" in groups of series; and unpack
			q.AddMachineConfig(ct1, ct2);
			q.MainLabel = "Correctness";
			Brivodex.Query.Series s = q.Series;
			// Grouping by FamilyConfig splits the results by test config, and MAP then unpacks
			// each group on its own.
			s = s.Group(Brivodex.Query.Series.FamilyConfig).MAP(new Brivodex.Query.Unpack());


			Brivodex.Query.ISeriesTransformer t = new Brivodex.Query.McNemar();
			// Indexes 0 and 1 pick the two groups formed above, one per test config, and pair them
			// for McNemar.
			s = t.Transform((Brivodex.Query.Series)s[0], (Brivodex.Query.Series)s[1]);
			W("McNemar", s);
            
		} 

		//-------------------------------------------------------------------------------------

		public static void MachineTest_SSVDT(Brivodex.Project project)
		{
			// Load the data
			Brivodex.ConfigBase data = project.GetConfiguration("GM data loader");
			(data.Configuration as Brivodex.DataLoaderConfig).InputFileName = dataPath + "thyroid-trs.dat";
			Brivodex.Capsule dataCapsule = project.Create(data);

			// The tree is trained on thyroid-trs and tested twice below, on the training file and
			// on thyroid-tes.
			Brivodex.ConfigBase ssv = project.GetConfiguration("Validated SSV decision tree");
			ssv.Inputs.BindCapsule("Dataset", dataCapsule, "Dataset");
			Brivodex.Capsule ssvCapsule = project.Create(ssv);

			Brivodex.ConfigBase data2 = project.GetConfiguration("GM data loader");
			(data2.Configuration as Brivodex.DataLoaderConfig).InputFileName = dataPath + "thyroid-tes.dat";
			Brivodex.Capsule data2Capsule = project.Create(data2);

			Brivodex.ConfigBase classTest = project.GetConfiguration("Classification test");
			// The first test reuses the training file; the second uses the separate test file.
			classTest.Inputs.BindCapsule("Dataset", dataCapsule, "Dataset");
			classTest.Inputs.BindCapsule("Classifier", ssvCapsule, "Classifier");
			Brivodex.Capsule classTestCapsule1 = project.Create(classTest);
			
			Brivodex.ConfigBase classTest2 = project.GetConfiguration("Classification test");
			classTest2.Inputs.BindCapsule("Dataset", data2Capsule, "Dataset");
			classTest2.Inputs.BindCapsule("Classifier", ssvCapsule, "Classifier");
			Brivodex.Capsule classTestCapsule2 = project.Create(classTest2);

			project.WaitAll();


			Console.WriteLine("Training set accuracy:\t{0}", (double)classTestCapsule1.Result("Accuracy"));
			Console.WriteLine("Test set accuracy:\t{0}", (double)classTestCapsule2.Result("Accuracy"));

			// The trained tree is read from the capsule's "Tree" output for printing.
			Brivodex.Classifiers.DT.ITree tree = ssvCapsule.Machine.GetOutput("Tree") as Brivodex.Classifiers.DT.ITree;
			Console.WriteLine("\nThe tree:");
			// Printing starts at the tree's root with a two-space indent string.
			Brivodex.Classifiers.DT.Tools.PrintTree(tree.Root, "  ");
			Console.WriteLine();
		}

		//******************************************************************************

		public static void ShowIO(Brivodex.IOInfo[] ioinfo, string caption)
		{
			// Prints the caption, then "none" for a null array, or one line per entry.
			Console.WriteLine("\t{0}:", caption);
			if (ioinfo == null)
				Console.WriteLine("\t\tnone");
			else {
				foreach (Brivodex.IOInfo info in ioinfo) {
					Console.Write("\t\t{0} :", info.name);
					// Short type names follow the entry's name. An entry named "Dataset" with one
					// type IDataTable prints "Dataset : IDataTable", and an empty types array
					// leaves just "Dataset :".
					foreach (Type type in info.types)
						Console.Write(" {0}", type.Name);
					Console.WriteLine();
				}
			}
		}

		//******************************************************************************
		
		public static void ShowAvailableMachines(Brivodex.Project project, bool showInputs, bool showOutputs)
		{
			// Lists every machine the project reports, with its name, machine type and config
			// type.
			Brivodex.MachineInfo[] list = project.AvailableMachines();
			foreach (Brivodex.MachineInfo info in list) {
				Console.WriteLine(info.name);
				Console.WriteLine("\tMachine type: {0}", info.machineType.Name);
				Console.WriteLine("\tConfig type: {0}", info.configType.Name);
				// The two flags choose independently whether inputs and outputs are shown.
				if (showInputs)
					ShowIO(info.inputs, "Inputs");
				if (showOutputs)
					ShowIO(info.outputs, "Outputs");
			}
		}
	}
}
