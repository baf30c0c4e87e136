/*
 * Measures how long a given number of concurrent GetAllReceipts calls on one shared
 * ReceiptController take, and appends the elapsed milliseconds to ContentionTestResults.txt. The
 * stopwatch and counter are static, so each run resets them at its start, and two runs at once
 * would share them.
 */
using Capstone_2024_Desktop_App.Controller;
using Domain.DataStructs;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Capstone_2024_Desktop_App.Infrastructure.PerformanceEvaluation
{
    public class ContentionTestRunner
    {
        private static Stopwatch _globalStopwatch = new Stopwatch();
        private static long _operationCounter = 0;
        public static void RunContentionTest(int threadCount)
        {
            Console.WriteLine($"Starting contention test with {threadCount} threads...");

            _operationCounter = 0;
            _globalStopwatch.Restart();

            // One controller serves all tasks, so every call goes through the same instance.
            ReceiptController controller = new ReceiptController();
            Task[] tasks = new Task[threadCount];

            for (int i = 0; i < threadCount; i++)
            {
                tasks[i] = Task.Run(() =>
                {
				    var receipts = controller.GetAllReceipts();

                    // Interlocked.Increment returns the new value, so only the task that brings it
                    // to threadCount stops the clock and writes the line. With threadCount 0 no
                    // task runs and nothing is written.
                    if (Interlocked.Increment(ref _operationCounter) == threadCount)
                    {
                        _globalStopwatch.Stop();
                        string filePath = "ContentionTestResults.txt";
                        SaveContentionTestResults(_globalStopwatch.Elapsed, threadCount, filePath);
                    }
                });
            }

            Task.WaitAll(tasks);

        }

        private static void SaveContentionTestResults(TimeSpan timeTaken, int threadCount, string filePath)
        {
            using (StreamWriter writer = new StreamWriter(filePath, true))
            {
                writer.WriteLine("Total time taken for contention test with " + threadCount + " threads: " + timeTaken.TotalMilliseconds + " milliseconds");
            }
        }
    }
}
