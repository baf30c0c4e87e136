using Capstone_2024_Desktop_App.Controller;
using System;
using System.Diagnostics;
using System.Dynamic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Capstone_2024_Desktop_App.Infrastructure.PerformanceEvaluation
{
    /// <summary>
    /// Spreads totalOperations over threadCount tasks, each looping GetAllReceipts on one shared
    /// controller.
    /// </summary>
    public class StressTestRunner
    {
        private static Stopwatch _globalStopwatch = new Stopwatch();
        private static long _operationCounter = 0;
        public static void RunStressTest(int threadCount, int totalOperations)
        {
            Console.WriteLine($"Starting stress test with {totalOperations} operations using {threadCount} threads...");

            // The counter and stopwatch are static and shared with earlier runs, so both are reset
            // here.
            _operationCounter = 0;
            _globalStopwatch.Restart();

            ReceiptController controller = new ReceiptController();
            Task[] tasks = new Task[threadCount];

            // Integer division leaves a remainder, which is spread as one extra operation on each of
            // the first tasks. A threadCount of zero throws DivideByZeroException.
            int operationsPerThread = totalOperations / threadCount;
            int remainder = totalOperations % threadCount;

            for (int i = 0; i < threadCount; i++)
            {
                int operationsForThisThread = operationsPerThread + (i < remainder ? 1 : 0);
                tasks[i] = Task.Run(() =>
                {
                    for (int j = 0; j < operationsForThisThread; j++)
                    {
                        var receipts = controller.GetAllReceipts();

                        Interlocked.Increment(ref _operationCounter);

                        
                    }
                    // Each task checks once, after its own loop. The line is written only when the
                    // counter has reached totalOperations, and only by the one task that moves it
                    // past that value.
                    if (Interlocked.CompareExchange(ref _operationCounter, (long)totalOperations + 1, totalOperations) == totalOperations)
                    {
                        _globalStopwatch.Stop();
                        string filePath = "StressTestResults.txt";
                        SaveStressTestResults(_globalStopwatch.Elapsed, filePath, totalOperations, threadCount);
                    }
                });
            }

            // Returns only after all tasks, including any file write, have finished.
            Task.WaitAll(tasks);

        }

        private static void SaveStressTestResults(TimeSpan timeTaken, string filePath, int totalOperations, int threadCount)
        {
            // Appends one line per run.
            using (StreamWriter writer = new StreamWriter(filePath, true))
            {
                writer.WriteLine("Total time taken for stress test with " + totalOperations + " operations " + threadCount + " threads: " + timeTaken.TotalMilliseconds + " milliseconds");
            }
        }
    }
}
