/*
 * Runs threadCount tasks, each with its own ReceiptController, that call GetAllReceipts up to
 * operationsPerThread times until a shared deadline passes, counting finished calls with
 * Interlocked. A result line goes to PerformanceTestResults.txt only when the count reaches
 * threadCount × operationsPerThread. A summary is printed to the console afterwards either way.
 */
using Capstone_2024_Desktop_App.Controller;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Capstone_2024_Desktop_App.Infrastructure.PerformanceEvaluation
{
    public static class LongRunningStressTestRunner
    {
        public static void RunLongStressTest(int threadCount, int operationsPerThread, int durationMinutes)
        {
            const string filePath = "PerformanceTestResults.txt";

            Console.WriteLine($"Starting SHORT long-running stress test with {threadCount} threads, each running {operationsPerThread} operations, for up to {durationMinutes} minutes.");

            // Track total operations
            int totalOperations = threadCount * operationsPerThread;
            long operationsCompleted = 0;
            var stopwatch = Stopwatch.StartNew();

            var tasks = new Task[threadCount];
            // The deadline is computed once, before any task starts, so all tasks stop against the
            // same time limit.
            var deadline = DateTime.UtcNow.AddMinutes(durationMinutes);

            for (int i = 0; i < threadCount; i++)
            {
                tasks[i] = Task.Run(() =>
                {
                    var controller = new ReceiptController();

                    for (int j = 0; j < operationsPerThread; j++)
                    {
                        if (DateTime.UtcNow >= deadline)
                        {
                            Console.WriteLine("Maximum duration reached. Ending the test.");
                            // The calls left are not made, so nothing more is counted.
                            return;
                        }

                        var receipts = controller.GetAllReceipts();


                        // Increment the global operation counter after each operation
                        Interlocked.Increment(ref operationsCompleted);
                    }

                    // Each task checks this once, after its own loop, against the count shared by
                    // all tasks.
                    if (operationsCompleted >= totalOperations)
                    {
                        stopwatch.Stop();
                        SaveResultsToFile(stopwatch);
                    }
                });
            }

            Task.WaitAll(tasks);

            Console.WriteLine($"Completed {operationsCompleted} operations in {stopwatch.Elapsed.TotalMilliseconds} milliseconds.");
        }

        private static void SaveResultsToFile(Stopwatch stopwatch)
        {
            const string filePath = "PerformanceTestResults.txt";
            using (StreamWriter writer = new StreamWriter(filePath, true))
            {
                // The timestamp is UtcNow, and the elapsed time follows after a newline, so each
                // record takes two lines.
                writer.WriteLine("Test completed: " + DateTime.UtcNow.ToString() + "\n" + "Elapsed Time: " + stopwatch.Elapsed.TotalMilliseconds);
            }
        }
    }
}
