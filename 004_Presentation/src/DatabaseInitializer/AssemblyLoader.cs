/*
 * Finds Infrastructure.dll and calls its static Initialize method through reflection, passing the
 * six arguments on unchanged. With a debugger attached, it walks up from the base directory to the
 * first folder that holds an Infrastructure folder, then tries four build output folders in order.
 * Otherwise it expects the DLL next to the application. Every failure, including the ones raised
 * here, reaches the caller as an InvalidOperationException that wraps the original exception.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Windows;

namespace Presentation.DatabaseInitializer
{
    public static class AssemblyLoader
    {
        static AssemblyLoader()
        {
        }

        /// <summary>
        /// Defaults such as an empty compCode and fy 0 are forwarded as they are; this method gives
        /// them no meaning of its own.
        /// </summary>
        public static void LoadAndInitializeInfrastructure(bool registerCompReg, bool isSqlDb = true, string compCode = "", int fy = 0, string accessDbPath = "", bool commonRepOnly = false)
        {
            try
            {
                // Whether a debugger is attached, not the build configuration, decides which
                // folder layout is searched.
                bool isDebug = Debugger.IsAttached;
                string assemblyFullPath = "";
                string baseDir = AppDomain.CurrentDomain.BaseDirectory;

                if (isDebug)
                {
                    // Find solution root by searching upward for Infrastructure folder
                    string solutionPath = baseDir;
                    string solutionRoot = null;
                    
                    while (!string.IsNullOrEmpty(solutionPath))
                    {
                        if (Directory.Exists(Path.Combine(solutionPath, "Infrastructure")))
                        {
                            solutionRoot = solutionPath;
                            break;
                        }
                        // GetDirectoryName returns null at the drive root, which ends the loop, so
                        // the search never goes above the root.
                        solutionPath = Path.GetDirectoryName(solutionPath);
                    }

                    if (solutionRoot == null)
                    {
                        throw new DirectoryNotFoundException("Could not find solution root containing 'Infrastructure' folder.");
                    }

                    // Search in Infrastructure/bin/Debug and Infrastructure/bin/Release
                    string[] searchPatterns = new[]
                    {
                        Path.Combine("Infrastructure", "bin", "Debug"),
                        Path.Combine("Infrastructure", "bin", "Release"),
                        Path.Combine("Infrastructure", "bin", "x86", "Debug"),
                        Path.Combine("Infrastructure", "bin", "x86", "Release")
                    };

                    // The first existing file wins: Debug is tried before Release, and the plain
                    // bin folders before the x86 ones.
                    foreach (var pattern in searchPatterns)
                    {
                        string testPath = Path.Combine(solutionRoot, pattern, "Infrastructure.dll");
                        if (File.Exists(testPath))
                        {
                            assemblyFullPath = testPath;
                            break;
                        }
                    }

                    if (string.IsNullOrEmpty(assemblyFullPath))
                    {
                        // This is the first candidate again, so it exists only if the loop already
                        // found it; in practice it gives the FileNotFoundException below a path to
                        // report.
                        assemblyFullPath = Path.Combine(solutionRoot, "Infrastructure", "bin", "Debug", "Infrastructure.dll");
                    }
                }
                else
                {
                    // Production: Use AppDomain's base directory
                    assemblyFullPath = Path.Combine(baseDir, "Infrastructure.dll");
                }

                if (!File.Exists(assemblyFullPath))
                {
                    throw new FileNotFoundException("Infrastructure.dll not found at: " + assemblyFullPath);
                }

                // Load the Infrastructure assembly        
                var assembly = System.Reflection.Assembly.LoadFrom(assemblyFullPath);

                // Get the InfrastructureInitializer type
                var infrastructureInitializerType = assembly.GetType("Infrastructure.Initializer.InfrastructureInitializer");

                if (infrastructureInitializerType == null)
                {
                    throw new TypeLoadException("Could not find InfrastructureInitializer type in Infrastructure.dll");
                }

                // Get and invoke the Initialize method
                var initializeMethod = infrastructureInitializerType.GetMethod("Initialize", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(bool), typeof(bool), typeof(string), typeof(int), typeof(string), typeof(bool) }, null);

                if (initializeMethod == null)
                {
                    throw new MethodAccessException("Could not find Initialize() method in InfrastructureInitializer");
                }

                // The target is null because the method is static. An exception thrown inside
                // Initialize arrives as a TargetInvocationException and is wrapped again below.
                initializeMethod.Invoke(null, new object[] { registerCompReg, isSqlDb, compCode, fy, accessDbPath, commonRepOnly });
                
                Console.WriteLine("Infrastructure loaded and initialized successfully!");
            }
            catch (Exception ex)
            {
                // Callers must look at InnerException to tell a missing file, a missing type and a
                // failure inside Initialize apart.
                throw new InvalidOperationException("Failed to load and initialize Infrastructure layer", ex);
            }
        }
    }
}
