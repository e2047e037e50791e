using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace pritatia.BPNetwork
{
    [Serializable]
    public class BPNetwork
    {
        #region nLayer Variables

        [SerializeField] private NLayer inputNodes;
        [SerializeField] private NLayer hiddenNodes;
        [SerializeField] private NLayer outputNodes;

        #endregion

        #region Data Logging

        PatternManager manager;
        PatternManager2 manager2;
        const int maxRestarts = 1000;

        private int currentIteration = 0;
        private int restarts = 0;
        private bool failsafe = false;
        private Stopwatch stopWatch;
        private Thread trainingThread;

        private int id;
        private string name;

        private int hiddenCount = 5;
        private int inputCount = 1;
        private int outputCount = 7;

        private int maxIterations = 2000;
        private bool trainNetwork = true;
        private float onlineError = 0f;

        private System.Random randGen = new System.Random();

        #endregion

        #region Initialisation

        public BPNetwork(bool threadTraining = false)
        {
            manager = new PatternManager();
            manager2 = new PatternManager2();
            this.Init();
            
            //Start Async Training thread
            if (threadTraining)
            {
                this.trainingThread = new Thread(() => Train());
                this.stopWatch = Stopwatch.StartNew();
                this.trainingThread.Start();
            }
        }

        //Ends the Training Thread
        ~BPNetwork()
        {
            if (this.trainingThread != null)
            {
                this.trainingThread.Abort();    //Cease Operation
            }
        }

        //End the Training on demand
        public void TerminateTrainingThread()
        {
            if (this.trainingThread != null)
            {
                this.trainingThread.Abort();    //Cease Operation
            }
        }

        public void Testing()
        {
            Debug.Log("STARTED");

            for(int i = 0; i < 99999; i++)
            {
                Debug.Log(i);
            }
            Debug.Log("COMPLETED");
        }

        public void Test()
        {
            this.PresentPatternDebug(new Pattern(0.47f));    //Tests Network on data which it knows
            this.PresentPatternDebug(new Pattern(0.28f));
            this.PresentPatternDebug(new Pattern(0.725f));
            this.PresentPatternDebug(new Pattern(0.17f));
            this.PresentPatternDebug(new Pattern(-0.37f));
            this.PresentPatternDebug(new Pattern(0.015f));
            this.PresentPatternDebug(new Pattern(-0.87f));
            this.PresentPatternDebug(new Pattern(-1f));
        }

        public void SpecificTest(float value)
        {
            if (value >= -1 && value <= 1)  //Makes sure data is within scope
            {
                this.PresentPatternDebug(new Pattern(value));    //Tests Network on data which it knows
            }
            else
            {
                Debug.LogWarning("Incorrect pattern with value: " + value + ". Please select a value between -1 and 1");
            }
        }

        #endregion

        #region Input Values
        public void Init()
        {
            this.inputNodes = new NLayer(this.inputCount);
            this.hiddenNodes = new NLayer(this.hiddenCount, this.inputNodes, this.randGen);
            this.outputNodes = new NLayer(this.outputCount, this.hiddenNodes, this.randGen);

            this.currentIteration = 0;
        }
        #endregion

        #region File Management
        public void SaveNetworkToFile()
        {
            Debug.Log("Saving Network...");
            string saveFileName = "BPNetwork";
            FileStream file = new FileStream(saveFileName + DateTime.Now.ToString("(yyyy-dd-M_HH-mm-ss)") + ".dat", FileMode.Create);
            BinaryFormatter bf = new BinaryFormatter();

            List<List<BPNode>> nodeList = new List<List<BPNode>>();
            nodeList.Add(this.inputNodes.layer);
            nodeList.Add(this.hiddenNodes.layer);
            nodeList.Add(this.outputNodes.layer);

            var save = new NNSaveFormat(nodeList);

            bf.Serialize(file, save);
            file.Close();
            Debug.Log("Network Saved");
        }

        public void LoadNetworkFromFile(string filename)
        {
            Debug.Log("Loading Network save file...");

            Stream openFileStream = File.Open(filename, FileMode.Open);
            BinaryFormatter bf = new BinaryFormatter();
            NNSaveFormat save = bf.Deserialize(openFileStream) as NNSaveFormat;

            openFileStream.Close();     //close network save file

            //all nLayers are handed over via constructor rather than by manipulating constructor created nLayers
            inputNodes = new NLayer(save.NodeLayers[0]);
            hiddenNodes = new NLayer(save.NodeLayers[1]);
            outputNodes = new NLayer(save.NodeLayers[2]);

            Debug.Log("Network file loaded");
        }

        public void LoadNetworkFromFile2(string filename)
        {
            Debug.Log("Loading Network save file...");

            TextAsset txtGet = Resources.Load(filename) as TextAsset;

            var fileContents = new MemoryStream(File.ReadAllBytes(Application.streamingAssetsPath + "/" + filename));        //Obtain file
            BinaryFormatter bf = new BinaryFormatter();                                                 //Get neural network file data

            NNSaveFormat save = bf.Deserialize(fileContents) as NNSaveFormat;

            //all nLayers are handed over via constructor rather than by manipulating constructor created nLayers
            //because layers are private, accessing the Bp nodes in each layer is tricky, so we will instead use
            //constructors to pass the data instead
            inputNodes = new NLayer(save.NodeLayers[0]);
            hiddenNodes = new NLayer(save.NodeLayers[1]);
            outputNodes = new NLayer(save.NodeLayers[2]);

            fileContents.Close();     //close network save file
            Debug.Log("Network file loaded");
        }

        //Network loaded instead from ScriptableObject file
        public void LoadNetwork(NNSaveFormat save)
        {
            Debug.Log("Loading Network scriptable object file...");

            //all nLayers are handed over via constructor rather than by manipulating constructor created nLayers
            //because layers are private, accessing the Bp nodes in each layer is tricky, so we will instead use
            //constructors to pass the data instead
            inputNodes = new NLayer(save.NodeLayers[0]);
            hiddenNodes = new NLayer(save.NodeLayers[1]);
            outputNodes = new NLayer(save.NodeLayers[2]);

            Debug.Log("Network file loaded");
        }
        #endregion

        #region Training
        public bool OnlineTrain(bool restart)
        {
            if (this.trainNetwork)
            {
                this.onlineError = 0f;
                foreach(var pattern in manager.FinalPatterns3)
                {
                    for (int i = 0; i < this.outputNodes.layer.Count; i++)
                    {
                        float delta = pattern.Outputs[i] - this.Activate(pattern, i);
                        this.AdjustWeights(delta, i);
                        this.onlineError += (float)Math.Pow(delta, 2f);
                    }
                }

                Debug.Log("Iteration: " + this.currentIteration + " ----- Error: " + onlineError);
                this.currentIteration++;

                //Can occur when the Network is struggling to identify the best way to identify data
                //Often seems to slip into a suboptimal state, so settle for a satisfactory result
                if (this.currentIteration > maxIterations)
                {
                    if (onlineError < 1)
                    {
                        maxIterations += 500;
                    }
                    else
                    {
                        this.restarts++;
                        this.Init();    //Restart training
                    }
                }

                if (restart)
                {
                    this.restarts++;
                    this.Init();    //Restart training
                }

                if (this.onlineError < 0.1f)  //Minimum Error Acquired
                {
                    Debug.Log("Network successfully trained with " + this.restarts + " restarts");
                    this.trainNetwork = false;
                    this.SaveNetworkToFile();
                    return true;
                }
                else//Continue to train
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public void Train()
        {
            this.stopWatch = Stopwatch.StartNew();     //Data_Logging

            //Online Learning
            float errorSum;
            do
            {
                errorSum = 0;
                foreach (var pattern in manager.FinalPatterns3)
                {
                    for (int i = 0; i < this.outputNodes.layer.Count; i++)
                    {
                        float delta = pattern.Outputs[i] - this.Activate(pattern, i);
                        this.AdjustWeights(delta, i);
                        errorSum += (float)Math.Pow(delta, 2f);
                    }
                }

                Debug.Log("Iteration: " + this.currentIteration + " ----- Error: " + errorSum);
                this.currentIteration++;

                //Can occur when the Network is struggling to identify the best way to identify data
                //Often seems to slip into a suboptimal state, so settle for a satisfactory result
                if(this.currentIteration > maxIterations)
                {
                    if(errorSum < 1 && failsafe == false)
                    {
                        maxIterations += 500;
                        failsafe = true;
                    }
                    else
                    {
                        maxIterations = 2000;
                        this.restarts++;
                        if(this.restarts > maxRestarts)
                        {
                            Debug.Log("It's not you it's me");
                            break;
                        }
                        this.Init();    //Restart training
                    }
                }

            } while (errorSum > 0.1f);
            this.stopWatch.Stop();     //Data_Logging
            this.SaveNetworkToFile();       //Save_NN_settings_after_training_for_future_needs
            Debug.Log("Training completed successfully with " + this.restarts + " restarts After: " + this.stopWatch.ElapsedMilliseconds + "ms");
        }

        #endregion

        #region Utils
        //Gets the data of the pattern and send it to the network and outputs it into a double
        public float[] PresentPattern(Pattern pattern)
        {
            float[] results = new float[this.outputCount];

            for (int i = 0; i < this.outputNodes.layer.Count; i++)
            {
                float result = (float)Math.Round(Activate(pattern, i));
                results[i] = result;
            }

            return results;
        }

        public void PresentPatternDebug(Pattern pattern)
        {
            for (int i = 0; i < this.outputNodes.layer.Count; i++)
            {
                Debug.Log("Pattern with input " + pattern.Input + " has yielded an activation of: " 
                    + Mathf.Round(Activate(pattern, i)) + " for output node: " + i);
            }
        }

        public float Activate(Pattern pattern, int index)
        {
            this.inputNodes.layer[0].Output = pattern.Input;

            foreach (var node in this.hiddenNodes.layer)
            {
                node.ActivateNode();
            }

            this.outputNodes.layer[index].ActivateNode();

            return this.outputNodes.layer[index].Output;
        }

        private void AdjustWeights(float delta, int index)
        {
            this.outputNodes.layer[index].WeightAdjustment(delta);
            foreach (var node in this.hiddenNodes.layer)
            {
                node.WeightAdjustment(this.outputNodes.layer[index].ErrorFeedback(node));          
            }
        }
        #endregion
    }
}
