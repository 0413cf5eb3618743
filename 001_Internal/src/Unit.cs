using System;
using System.Collections.Generic;
using System.Linq.Expressions;

/// <summary>
/// A class containing functions to perform various unit tests.
/// </summary>
public class Unit
{
    /// <summary>
    /// An <see cref="Int32"/> representing ths number of unit tests that successfully passed.
    /// </summary>
    public static int NumPassed { get; private set; }

    /// <summary>
    /// An <see cref="Int32"/> representing ths number of unit tests that failed.
    /// </summary>
    public static int NumFailed { get; private set; }

    /// <summary>
    /// Resets the counters of <see cref="NumPassed"/> and <see cref="NumFailed"/> to zero.
    /// </summary>
    public static void clear()
    {
        // This is reset once per suite run in test_suite_coroutine, so the counts cover every
        // assertion in the whole run.
        NumPassed = NumFailed = 0;
    }

    /// <summary>
    /// Performs a successful unit test if the given <see cref="Boolean"/> is true.
    /// </summary>
    /// <exception cref="UnitTestException">Is thrown if the unit test fails.</exception>
    public static void test(bool value)
    {
        // Each check adds to one counter and throws on failure. run and test_time_coroutine rely
        // on the throw to count a failed test, so a check that only returned false would pass
        // silently.
        if (value)
        {
            NumPassed++;
            return;
        }

        NumFailed++;
        throw new UnitTestException();
    }

    /// <summary>
    /// Performs a successful unit test if the given <see cref="Double"/> values match.
    /// </summary>
    /// <exception cref="UnitTestException">Is thrown if the unit test fails.</exception>
    public static void test(double expected, double actual, double tolerance)
    {
        // The tolerance is passed straight to MathHelperZoo.approximately. Time checks use
        // TOLERANCE_TIME and value checks use TOLERANCE_DOUBLE.
        if (MathHelperZoo.approximately(expected, actual, tolerance))
        {
            NumPassed++;
            return;
        }

        NumFailed++;
        throw new UnitTestException($"Expected {expected}, got {actual}");
    }

    /// <summary>
    /// Performs a successful unit test if the given <see cref="Single"/> values match.
    /// </summary>
    /// <exception cref="UnitTestException">Is thrown if the unit test fails.</exception>
    public static void test(float expected, float actual, float tolerance)
    {
        if (MathHelperZoo.approximately(expected, actual, tolerance))
        {
            NumPassed++;
            return;
        }

        NumFailed++;
        throw new UnitTestException($"Expected {expected}, got {actual}");
    }

    /// <summary>
    /// Performs a successful unit test if the given <see cref="String"/> values match using <see cref="String.Equals(String)"/>.
    /// </summary>
    /// <exception cref="UnitTestException">Is thrown if the unit test fails.</exception>
    public static void test(string expected, string actual)
    {
        // The == here compares string values, and two nulls count as equal.
        if (expected == actual)
        {
            NumPassed++;
            return;
        }

        NumFailed++;
        throw new UnitTestException($"Expected {expected}, got {actual}");
    }

    /// <summary>
    /// Performs a successful unit test if the given <see cref="Enum"/> values match using <see cref="EqualityComparer{T}"/>.
    /// </summary>
    /// <exception cref="UnitTestException">Is thrown if the unit test fails.</exception>
    public static void test<TEnum>(TEnum expected, TEnum actual) where TEnum : struct
    {
        // The constraint is any struct, not only enums. EqualityComparer avoids boxing for value
        // types.
        if (EqualityComparer<TEnum>.Default.Equals(expected, actual))
        {
            NumPassed++;
            return;
        }

        NumFailed++;
        throw new UnitTestException($"Expected {expected}, got {actual}");
    }

    /// <summary>
    /// Performs a successful unit test if the given <see cref="Int32"/> value is negative.
    /// </summary>
    /// <exception cref="UnitTestException">Is thrown if the unit test fails.</exception>
    public static void test_negative(int value)
    {
        // Zero fails this check, and it fails test_positive too. Use test_zero for that case.
        if (value < 0)
        {
            NumPassed++;
            return;
        }

        NumFailed++;
        throw new UnitTestException($"Expected {value} to be negative");
    }

    /// <summary>
    /// Performs a successful unit test if the given <see cref="Int32"/> value is positive.
    /// </summary>
    /// <exception cref="UnitTestException">Is thrown if the unit test fails.</exception>
    public static void test_positive(int value)
    {
        if (value > 0)
        {
            NumPassed++;
            return;
        }

        NumFailed++;
        throw new UnitTestException($"Expected {value} to be positive");
    }

    /// <summary>
    /// Performs a successful unit test if the given <see cref="Int32"/> value is zero.
    /// </summary>
    /// <exception cref="UnitTestException">Is thrown if the unit test fails.</exception>
    public static void test_zero(int value)
    {
        if (value == 0)
        {
            NumPassed++;
            return;
        }

        NumFailed++;
        throw new UnitTestException($"Expected {value} to be zero");
    }

    /// <summary>
    /// Performs a successful unit test if the given <see cref="Double"/> value is less than the other.
    /// </summary>
    /// <exception cref="UnitTestException">Is thrown if the unit test fails.</exception>
    public static void test_less_than(double lhs, double rhs)
    {
        if (lhs < rhs)
        {
            NumPassed++;
            return;
        }

        NumFailed++;
        throw new UnitTestException($"Expected {lhs} to be less than {rhs}");
    }

    /// <summary>
    /// Performs a successful unit test if the given <see cref="Double"/> value is greater than the other.
    /// </summary>
    /// <exception cref="UnitTestException">Is thrown if the unit test fails.</exception>
    public static void test_greater_than(double lhs, double rhs)
    {
        if (lhs > rhs)
        {
            NumPassed++;
            return;
        }

        NumFailed++;
        throw new UnitTestException($"Expected {lhs} to be greater than {rhs}");
    }

    /// <summary>
    /// Performs a successful unit test if the given <see cref="Double"/> value is less than or equal to the other.
    /// </summary>
    /// <exception cref="UnitTestException">Is thrown if the unit test fails.</exception>
    public static void test_less_than_or_equal_to(double lhs, double rhs)
    {
        if (lhs <= rhs)
        {
            NumPassed++;
            return;
        }

        NumFailed++;
        throw new UnitTestException($"Expected {lhs} to be less than or equal to {rhs}");
    }

    /// <summary>
    /// Performs a successful unit test if the given <see cref="Double"/> value is greater than or equal to the other.
    /// </summary>
    /// <exception cref="UnitTestException">Is thrown if the unit test fails.</exception>
    public static void test_greater_than_or_equal_to(double lhs, double rhs)
    {
        if (lhs >= rhs)
        {
            NumPassed++;
            return;
        }

        NumFailed++;
        throw new UnitTestException($"Expected {lhs} to be greater than or equal to {rhs}");
    }

    /// <summary>
    /// Performs a successful unit test if the given <see cref="Action"/> runs without throwing.
    /// </summary>
    /// <exception cref="UnitTestException">Is thrown if the unit test fails.</exception>
    public static void test(Action action)
    {
        // The original exception is replaced, so its message is not kept. The UnitTestException's
        // line lookup points one frame above the direct caller of test.
        try
        {
            action.Invoke();
            NumPassed++;
        }
        catch (Exception)
        {
            NumFailed++;

            throw new UnitTestException();
        }
    }
}
