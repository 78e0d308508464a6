/*
 * Adds stop limits to a DexiGenerator search. DexiCheckedGenerator wraps FindTargets and FindOne
 * so that a DexiGeneratorChecker is started before the base search and stopped after it, even when
 * the search throws. The checker's EmitCheck is installed as the generator's OnEmitCheck callback.
 * It reads the generator's MaxEmit, MaxSolutions and MaxTime limits together with its EmitCount. A
 * limit of 0 or less turns that check off, and all three limits default to -1. The checker's Time
 * adds up elapsed search time across calls.
 */
using System.Collections.Generic;

using GarneBex;    
    
namespace DexiLibrary
{
    /// <summary>
    /// Holds the limit flags and the timer for one generator. The generator passed in must not be
    /// null, because EmitCheck reads its limits and count.
    /// </summary>
    public class DexiGeneratorChecker
    {

        private DexiCheckedGenerator fGenerator;
        private GarneBex.Timer fTimer;

        /// <summary>
        /// The three limit flags are cleared by Start, so once one trips, every later EmitCheck of
        /// the same search returns Terminate as well.
        /// </summary>
        private bool fMaxEmit;
        private bool fMaxSolutions;
        private bool fMaxTime;
        /// <summary>
        /// Milliseconds summed by Stop over every search; only the Time setter resets this value.
        /// </summary>
        private double fTime;


        public DexiGeneratorChecker(DexiCheckedGenerator aGenerator)
            : base()
        {
            fGenerator = aGenerator;
            fMaxEmit = false;
            fMaxSolutions = false;
            fMaxTime = false;
            fTime = 0;
            fTimer = new Timer(false);
        }

        public double ElapsedMilliSeconds
        {
            get
            {
                // Milliseconds from the timer, the same unit that EmitCheck compares with MaxTime.
                return (fTimer != null) ? fTimer.ElapsedMilliSeconds() : 0;
            }
        }

        public bool MaxEmit
        {
            get
            {
                return fMaxEmit;
            }
        }

        public bool MaxSolutions
        {
            get
            {
                return fMaxSolutions;
            }
        }

        public bool MaxTime
        {
            get
            {
                return fMaxTime;
            }
        }

        public double Time
        {
            get
            {
                return fTime;
            }
            set
            {
                fTime = value;
            }
        }

        public void Start()
        {
            fMaxEmit = false;
            fMaxSolutions = false;
            fMaxTime = false;
            fTimer.Start();
        }

        public void Stop()
        {
            // Adds this search's elapsed milliseconds to fTime instead of replacing it, so Time
            // grows over successive FindTargets and FindOne calls.
            fTime += fTimer.ElapsedMilliSeconds();                
        }

        /// <summary>
        /// Each call trips at most one new limit, tested in the order emit count, solution count,
        /// time. For example, with MaxEmit 100 the check trips only once EmitCount reaches 101,
        /// because the test is strict. MaxSolutions 3 trips as soon as aFound holds three
        /// assignments.
        /// </summary>
        public DexiGenCheck EmitCheck(int[] aAssignment, List<int[]> aFound)
        {            
            var lResult = DexiGenCheck.Proceed;

            if ((fGenerator.MaxEmit > 0) && (fGenerator.EmitCount > fGenerator.MaxEmit))
                fMaxEmit = true;
            else if ((fGenerator.MaxSolutions > 0) && (aFound.Count >= fGenerator.MaxSolutions)) 
                fMaxSolutions = true;
            else if ((fGenerator.MaxTime > 0) && (this.ElapsedMilliSeconds > fGenerator.MaxTime)) 
                fMaxTime = true;

            if (fMaxEmit || fMaxSolutions || fMaxTime)
                lResult = DexiGenCheck.Terminate;

            return lResult;
        }
    }

    public class DexiCheckedGenerator : DexiGenerator
    {

        private DexiGeneratorChecker fChecker;
        /// <summary>
        /// -1 means no limit; EmitCheck ignores any value of 0 or less for each of these three
        /// fields.
        /// </summary>
        private int fMaxSolutions = -1;
        private int fMaxEmit = -1;
        private int fMaxTime = -1;

        public DexiCheckedGenerator(DexiAttribute aGoal, DexiList<DexiAttribute> aPrune = null)
            : base(aGoal, aPrune)
        {
            fChecker = new DexiGeneratorChecker(this);            
            // Hooks this generator's own checker into the base search through OnEmitCheck.
            this.OnEmitCheck = fChecker.EmitCheck;

        }

        public override DexiAlternatives FindTargets(int[] aTargets, DexiGenDirection aDirection)
        {
            fChecker.Start();

            // The try/finally adds the elapsed time to Time even if the base search throws.
            try
            {                
                return base.FindTargets(aTargets, aDirection);
            }
            finally
            {
                fChecker.Stop();
            }
        }

        public override DexiAlternatives FindOne(int[] aTargets, DexiGenDirection aDirection, int aSteps = 1)
        {
            fChecker.Start();

            try
            {
                return base.FindOne(aTargets, aDirection, aSteps);
            }
            finally
            {
                fChecker.Stop();
            }
        }

        public DexiGeneratorChecker Checker
        {
            get
            {
                return fChecker;
            }
            set
            {
                fChecker = value;
                // The new checker replaces the callback as well. It reads limits from whichever
                // generator it was constructed with, and the value must not be null.
                this.OnEmitCheck = fChecker.EmitCheck;
            }
        }

        public int MaxEmit
        {
            get
            {
                return fMaxEmit;
            }
            set
            {
                fMaxEmit = value;
            }
        }

        public int MaxSolutions
        {
            get
            {
                return fMaxSolutions;
            }
            set
            {
                fMaxSolutions = value;
            }
        }

        public int MaxTime
        {
            get
            {
                return fMaxTime;
            }
            set
            {
                fMaxTime = value;
            }
        }

    }
}
