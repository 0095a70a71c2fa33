using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on an empty engine with the stand-ins' default settings.</summary>
public abstract class TestBase : IDisposable
{
	protected TestBase() { Engine.Reset(); }
	public void Dispose() { Engine.Reset(); }

	protected static void Run(float seconds, float dt = 0.02f)
	{
		for (float t = 0f; t < seconds; t += dt)
			Engine.Frame(dt);
	}
}
