using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace BRARERIX.Helper
{
    /// <summary>
    /// This will accumulate/record the time spent to execute a section of a function and also records the number of times the section is executed.
    /// Sample usage..
    /// <code>
    /// InStackProfiler.StartSection("Section_Grab_Image");
    /// //code whose execution time is to be measured
    /// InStackProfiler.EndSection();
    /// </code>
    /// The recorded data of the current thread can be read with <see cref="InStackProfiler.DumpThreadStack(DumpCallback)"/> while <see cref="InStackProfiler.Enabled"/> is set.
    /// </summary>
    public static class InStackProfiler
    {
        /// <summary>
        /// Start Recording a Section. This should be paired with <see cref="InStackProfiler.EndSection()"/> method. Otherwise, call to <see cref="InStackProfiler.DumpThreadStack(DumpCallback)"/> will has invalid result.
        /// </summary>
        /// <param name="name">can be arbitrary naming at developer's choice</param>
        public static void StartSection(string name)
        {
            // Each thread keeps its own section tree, so sections opened on one thread must be
            // closed on the same thread.
            RootNode.Value.StartSection(name);
        }

        /// <summary>
        ///  Should be paired with <see cref="InStackProfiler.StartSection(string)"/> method, otherwise result will be undefined.
        /// </summary>
        public static void EndSection()
        {
            // Closing without a matching start walks up from the root to a null parent, and the
            // next call then fails and is only logged.
            RootNode.Value.EndSection();
        }

        /// <summary>
        /// Resets the profiling done till now for the current thread.
        /// </summary>
        public static void Reset()
        {
            // Resets counts and timers but keeps every node, so a dump after a reset skips the
            // sections not entered again.
            RootNode.Value.Reset();
        }

        /// <summary>
        /// Only dumping checks this flag; start, end and reset record time whether it is set or
        /// not.
        /// </summary>
        public static bool Enabled { get; set; }

        /// <summary>
        /// Depth is 0 for top-level sections because the root is dumped at -1 and never reported
        /// itself.
        /// </summary>
        public delegate void DumpCallback(int depth, string sectionName, long accumulatedTimeInMicroSeconds, int callCount);

        /// <summary>
        /// Dumps the entire profiling information done till now for the current thread, using a Delegate for representing depth, name of section, time taken and the number of times the section is executed.
        /// </summary>
        /// <param name="dumpOperator"></param>
        public static void DumpThreadStack(DumpCallback dumpOperator)
        {
            // With the flag off, nothing is reported, even though sections were recorded.
            if (Enabled == false)
                return;
            RootNode.Value.DumpThreadStack(dumpOperator);
        }

        /// <summary>
        /// The factory runs once per thread, so each thread's root is named after that thread's
        /// name at first use.
        /// </summary>
        static System.Threading.ThreadLocal<ThreadLocalNodes> RootNode = new ThreadLocal<ThreadLocalNodes>(() => { return new ThreadLocalNodes(); });

        /// <summary>
        /// Corresponds to a section within a function or the function as a whole that has StartSection() + Code Block + EndSection(). 
        /// This records number of times this code section is run and the time taken for this code section to execute.
        /// </summary>
        class SectionNode
        {
            public SectionNode Parent;
            /// <summary>
            /// Keyed by name only, so a section of the same name under the same parent always adds
            /// to one node, whatever the call site.
            /// </summary>
            public Dictionary<string, SectionNode> SubNodes = new Dictionary<string, SectionNode>();

            public string Name;

            /// <summary>
            /// The stopwatch is started and stopped again on each pass, so its elapsed time is the
            /// sum of all passes.
            /// </summary>
            Stopwatch Timer = new Stopwatch();
            int CallCount = 0;

            public SectionNode(SectionNode parent, string name)
            {
                this.Parent = parent;
                this.Name = name;
            }

            public void StartTimer()
            {
                this.Timer.Start();
            }

            public void StopTimer()
            {
                this.Timer.Stop();
                // The count rises on stop, not start, so a section still open is timed so far but
                // not yet counted.
                this.CallCount++;
            }

            public void Reset()
            {
                this.Timer.Reset();
                this.CallCount = 0;
                foreach (var child in SubNodes.Values)
                    child.Reset();
            }

            public SectionNode StartSubSection(String name)
            {
                SectionNode curr;
                // Reuses an existing child so repeated passes add to one node; a first pass
                // creates it.
                if (!SubNodes.TryGetValue(name, out curr))
                { // if reqd subsection node is not already present, then create new node
                    curr = new SectionNode(this, name);
                    SubNodes.Add(name, curr);
                }
                curr.StartTimer();
                return curr;
            }

            public SectionNode StopSubSection()
            {
                // Stops this node's own timer, so a call while at the root stops the root and
                // returns null.
                StopTimer();
                return Parent;
            }

            public void Dump(int depth, DumpCallback cb)
            {
                // The root has no parent and is never reported; a node reset and not entered since
                // has no count and is skipped, though its children are still visited.
                if (Parent != null && CallCount > 0)
                {
                    // Ticks are scaled before dividing to keep precision; with a frequency of
                    // 10,000,000, 25,000 ticks give 2,500 microseconds.
                    long microSeconds = (Timer.ElapsedTicks * 1000 * 1000) / Stopwatch.Frequency;
                    cb(depth, Name, microSeconds, CallCount);
                }

                foreach (var child in SubNodes.Values)
                    child.Dump(depth + 1, cb);
            }
        }


        class ThreadLocalNodes
        {
            SectionNode RootNode;
            SectionNode CurrentNode;

            public ThreadLocalNodes()
            {
                // Current and root start as the same node, so a first start opens a child of the
                // root.
                CurrentNode = RootNode = new SectionNode(null, "Root_" + System.Threading.Thread.CurrentThread.Name);
            }

            internal void StartSection(string name)
            {
                try
                {
                    // Failures here are logged and swallowed, so an unbalanced call never reaches
                    // the caller.
                    CurrentNode = CurrentNode.StartSubSection(name);
                }
                catch (Exception ex)
                {
                    Util.Log.WriteException(ex);
                }
                return;
            }

            internal void EndSection()
            {
                try
                {
                    // After an unmatched end this becomes null, and every later call on this
                    // thread throws inside and is logged until the thread ends.
                    CurrentNode = CurrentNode.StopSubSection();
                }
                catch (Exception ex)
                {
                    Util.Log.WriteException(ex);
                }
            }

            internal void Reset()
            {
                try
                {
                    RootNode.Reset();
                }
                catch (Exception ex)
                {
                    Util.Log.WriteException(ex);
                }
            }

            internal void DumpThreadStack(DumpCallback dumpOperator)
            {
                try
                {
                    SectionNode curr = RootNode;
                    // Root has no parent, so this loop never moves; it always dumps from the root.
                    while (curr.Parent != null)
                        curr = curr.Parent;
                    curr.Dump(-1, dumpOperator);
                }
                catch (Exception ex)
                {
                    Util.Log.WriteException(ex);
                }
            }
        }
    }

}
