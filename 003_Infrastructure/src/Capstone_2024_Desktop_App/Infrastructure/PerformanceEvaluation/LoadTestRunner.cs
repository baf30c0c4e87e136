/*
 * Times numberOfOperations concurrent GetAllReceipts calls, one task per operation on a shared
 * ReceiptController, and appends the total milliseconds to LoadTestResults.txt in the current
 * directory. The counter and stopwatch are static fields that are reset at the start of each run.
 */
using Capstone_2024_Desktop_App.Controller;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Capstone_2024_Desktop_App.Infrastructure.PerformanceEvaluation
{
    public static class LoadTestRunner
    {
        private static Stopwatch _globalStopwatch = new Stopwatch();
        private static long _operationCounter = 0;
        public static void RunLoadTest(int numberOfOperations)
        {
            // Reset counters and stopwatch
            _operationCounter = 0;
            _globalStopwatch.Restart();

            var receiptController = new ReceiptController();
            var tasks = new List<Task>();

            for (int i = 0; i < numberOfOperations; i++)
            {
                tasks.Add(Task.Run(() =>
                {
                    var receipts = receiptController.GetAllReceipts();

                    Interlocked.Increment(ref _operationCounter);

                    // Each task reads the counter after its own increment, and the task that sees
                    // it at numberOfOperations records the time. For 0 operations no task is
                    // created and no line is written.
                    if (_operationCounter == numberOfOperations)
                    {
                        _globalStopwatch.Stop();
                        string filePath = "LoadTestResults.txt";
                        SaveLoadTestResults(_globalStopwatch.Elapsed, filePath, numberOfOperations);
                    }
                }));
            }

            Task.WaitAll(tasks.ToArray());

        }

        /// <summary>
        /// The file opens in append mode and is created if absent, so each run adds one line.
        /// </summary>
        private static void SaveLoadTestResults(TimeSpan timeTaken, string filePath, int numberOfOperations)
        {
            using (StreamWriter writer = new StreamWriter(filePath, true))
            {
                writer.WriteLine("Total time taken for load test with " + numberOfOperations + " operations: " + timeTaken.TotalMilliseconds + " milliseconds");
            }
        }

    }
}
