/*
 * Offers static begin and end sampling calls whose bodies are empty, so calling them does nothing.
 */
using UnityEngine;
using UnityEngine.Profiling;

public class ProfilingTool
{
    public ProfilingTool()
    {
    }

    public static void BeginSample( string name )
    {
    }

    public static void EndSample()
    {
    }
}
