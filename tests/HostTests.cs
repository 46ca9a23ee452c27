using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// The components read the static Time.deltaTime and print through the static Console.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Builds the rifle as the example's host does and captures the printed sound and buzz lines.</summary>
public abstract class HostTests
{
    protected readonly RifleHost Host = new RifleHost();
    private readonly StringWriter m_output = new StringWriter();

    protected HostTests()
    {
        Console.SetOut(m_output);
    }

    protected int Printed(string text)
    {
        return Regex.Matches(m_output.ToString(), Regex.Escape(text)).Count;
    }
}
