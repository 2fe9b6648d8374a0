
/*
 * Picks fixed strategies for the optimization: max-mean aggregation of results, the default
 * interstage selector and the fuzzy vehicle-count fitness. The aggregation classes fold
 * SimulationResults into a fitness value, a vehicle count and an overload flag, differing only in
 * how fitness is combined.
 */
namespace DRAVOLIA.Vision.Vissig
{
    class OptimizationStrategy
    {
        static public AggregatedSimulationResult CreateAggregatedSimulationResult()
        {
            return new MaxMeanSimulationResult();
        }

        static public InterstageSelector GetInterstageSelector()
        {
            return new DefaultInterstageSelector();
        }

        static public FitnessComputation GetFitnessComputation()
        {
            return new FuzzyCountOfVehiclesFitnessComputation();
        }
    }

    abstract class AggregatedSimulationResult
    {
        /// <summary>
        /// Count is the total number of vehicles across results, not the number of results.
        /// </summary>
        double sumFitness_;
        int count_;
        bool isOverloaded_;

        public abstract void AddResult(SimulationResult result, BaseSignalProgram signalProgram);

        public double GetMeanFitness()
        {
            // E.g. Fitness 30 over Count 10 gives 3; no vehicles gives 0.
            return Count != 0 ? Fitness / Count : 0;
        }

        public bool IsOverloaded
        {
            get { return isOverloaded_; }
            protected set { isOverloaded_ = value; }
        }

        public double Fitness
        {
            get { return sumFitness_; }
            protected set { sumFitness_ = value; }
        }

        public int Count
        {
            get { return count_; }
            protected set { count_ = value; }
        }
    }

    class SumSimulationResult : AggregatedSimulationResult
    {
        public override void AddResult(SimulationResult result, BaseSignalProgram signalProgram)
        {
            Fitness += result.Fitness;
            Count += result.VehicleCount;
            // The flag stays set once raised; e.g. fitness 30 over 10 vehicles gives 3 × 1000 =
            // 3000, so a cycle time below 3000 marks overload.
            IsOverloaded |= signalProgram.CycleTime < (result.VehicleCount == 0 ? 0 :result.Fitness / result.VehicleCount * 1000);
        }
    }
 
    class MaxSimulationResult : AggregatedSimulationResult
    {
        public override void AddResult(SimulationResult result, BaseSignalProgram signalProgram)
        {
            // Keeps the largest single result's fitness.
            if (Fitness < result.Fitness)
                Fitness = result.Fitness;
            Count += result.VehicleCount;
            IsOverloaded |= signalProgram.CycleTime < (result.VehicleCount == 0 ? 0 : result.Fitness / result.VehicleCount * 1000);
        }
    }

    class MaxMeanSimulationResult : AggregatedSimulationResult
    {
        public override void AddResult(SimulationResult result, BaseSignalProgram signalProgram)
        {
            // Per-vehicle mean of this one result, 0 without vehicles; Fitness keeps the largest
            // such mean.
            var meanFitness = result.VehicleCount == 0 ? 0 : result.Fitness / result.VehicleCount;
            if (Fitness < meanFitness)
                Fitness = meanFitness;
            Count += result.VehicleCount;
            IsOverloaded |= signalProgram.CycleTime < meanFitness * 1000;
        }
    }
}
