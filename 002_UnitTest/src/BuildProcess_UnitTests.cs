/*
 * Declares three method-marker attributes for pre-build, build and post-build unit tests, plus an
 * empty TestCase subclass for build-process tests.
 */
using UnityEngine;
using System;
using UnitTest;

/// <summary>
/// AllowMultiple lets the same marker be applied more than once to one method.
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
public class PreBuildUnitTestMethod : Attribute { }

[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
public class BuildUnitTestMethod : Attribute { }

[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
public class PostBuildUnitTestMethod : Attribute { }


public class BuildProcess_UnitTests : TestCase
{
}
