/*
 * Turns a raw expression string and an optional requirements string into trees of
 * FunctionalExpression, then runs them against event data to reach a pass or fail. The constructor
 * parses both strings and sets the test to Pending only when the ID is positive, the expression
 * parses and is not Invalid, and any requirement that parses is not Invalid; otherwise the test
 * stays Invalid. exec runs the requirement first and stops if it failed, then runs the expression.
 * A pass completes the test, while a fail completes it only when IsFailFirstExec is set. Reaching
 * Passed or Failed stamps TimeStamp and raises on_functional_test_complete_event.
 */
using System;
using System.Collections.Generic;

public class FunctionalTest
{
    // The raw request that is being tested. Typically an event name.
    public string RawEvent
    {
        get;
        private set;
    }

    public string RawExpression
    {
        get;
        private set;
    }

    public string RawRequirements
    {
        get;
        private set;
    }

    public double TimeStamp
    {
        get;
        private set;
    }

    public int ID
    {
        get;
        private set;
    }

    public bool IsFailFirstExec
    {
        get;
        private set;
    }

    private FunctionalExpression m_expression;
    private FunctionalExpression m_requirement;

    /*-------------------------------------------------------------------
    | Public API
    -------------------------------------------------------------------*/
    public FunctionalTest(int unique_id, string raw_event, string raw_expression, string raw_requirements, bool is_fail_first_exec = false)
    {
        this.TestState = TestState.Invalid;


        // A unique identifier that is associated with the testing round number
        ID = unique_id;
        RawEvent = raw_event;

        RawExpression = raw_expression;
        RawRequirements = raw_requirements;

        // Sometimes its valid to immediately fail a test as something else is failing.
        IsFailFirstExec = is_fail_first_exec;

        // A non-positive ID stops before any parsing, so the test stays Invalid and exec ignores
        // it.
        if (ID <= 0)
        {
            return;
        }

        this.m_expression = parse(raw_expression);
        // An empty requirements string skips the loop in parse and comes back null, which exec
        // treats as having no requirement.
        this.m_requirement = parse(raw_requirements);

        if (this.m_expression == null || this.m_expression.TestState == TestState.Invalid)
        {
            return;
        }

        if (this.m_requirement != null && this.m_requirement.TestState == TestState.Invalid)
        {
            return;
        }

        this.TestState = TestState.Pending;
    }

    public static event Action<FunctionalTest> on_functional_test_complete_event = null;

    public void exec(Dictionary<string, object> data = null)
    {
        // Only Pending tests run, so once a test is Passed or Failed, further calls do nothing.
        if (this.TestState != TestState.Pending)
        {
            return;
        }

        if (m_requirement != null)
        {
            m_requirement.exec(data);

            // A failed requirement returns without changing TestState, so the test stays Pending
            // and the expression is not run on this data.
            if (m_requirement.TestState == TestState.Failed)
            {
                return;
            }
        }

        if (m_expression == null)
        {
            this.TestState = TestState.Failed;
            return;
        }

        m_expression.exec(data);

        if (m_expression.TestState == TestState.Passed)
        {
            this.TestState = TestState.Passed;
            return;
        }

        // Without IsFailFirstExec, a failed expression leaves the test Pending, so a later exec
        // with other data can still pass it.
        if (m_expression.TestState == TestState.Failed && IsFailFirstExec)
        {
            this.TestState = TestState.Failed;
        }
    }

    // <expression>
    // <expression> <op_code> <expression>
    // Parenthesis: ((expr1 && expr2) && expr3)
    private static OperatorType get_operator_type(string raw_operator)
    {
        if (string.IsNullOrEmpty(raw_operator))
        {
            return OperatorType.Invalid;
        }

        switch (raw_operator)
        {
            case "&&":
                return OperatorType.And;

            case "==":
                return OperatorType.Equals;

            case ">":
                return OperatorType.GreaterThan;

            case ">=":
                return OperatorType.GreaterThanEqual;

            case "<":
                return OperatorType.LessThan;

            case "<=":
                return OperatorType.LessThanEqual;

            case "!=":
                return OperatorType.NotEquals;

            case "||":
                return OperatorType.Or;
        }

        return OperatorType.Invalid;
    }

    /// <summary>
    /// Reads left to right: one operand, one operator, then a second operand, which are joined into
    /// a node. An operand is either a parenthesised group or a bare "lhs op rhs" comparison. A bare
    /// comparison takes the whole rest of the string, so chained comparisons must each be in
    /// parentheses.
    /// </summary>
    private FunctionalExpression parse(string raw)
    {
        raw = raw.Trim();
        // Tokens are split on single spaces throughout, so any run of two spaces rejects the whole
        // string.
        if (raw.Contains("  "))
        {
            return null;
        }

        FunctionalExpression result = null;
        FunctionalExpression expression_lhs = null;
        FunctionalExpression expression_rhs = null;
        OperatorType op = OperatorType.Invalid;

        while (raw.Length > 0)
        {
            if (expression_lhs == null)
            {
                string extracted_expression = extract_expression(raw, out raw);

                if (extracted_expression.StartsWith("("))
                {
                    expression_lhs = parse(extracted_expression);
                }
                else
                {
                    expression_lhs = build_expression(extracted_expression);
                }
            }
            else if (op == OperatorType.Invalid)
            {
                op = extract_operator(raw, out raw);
                if (op == OperatorType.Invalid)
                {
                    return null;
                }
            }
            else
            {
                string extracted_expression = extract_expression(raw, out raw);

                if (extracted_expression.StartsWith("("))
                {
                    expression_rhs = parse(extracted_expression);
                }
                else
                {
                    expression_rhs = build_expression(extracted_expression);
                }
            }

            if (expression_lhs == null || expression_rhs == null || op == OperatorType.Invalid)
            {
                continue;
            }

            result = new FunctionalExpression(ID, expression_lhs, expression_rhs, op);

            op = OperatorType.Invalid;
            expression_rhs = null;
            expression_lhs = null;
            if (raw.Length == 0)
            {
                return result;
            }

            op = extract_operator(raw, out raw);
            if (op == OperatorType.Invalid)
            {
                return null;
            }

            // Any text after the first pair is parsed recursively as the right side. For example,
            // "(a) && (b) && (c) && (d)" becomes (a && b) && (c && d).
            return new FunctionalExpression(ID, result, parse(raw), op);
        }

        // This is reached when the string held a single operand, such as "(c)" or "A == 1", and
        // that operand is returned alone.
        return expression_lhs;
    }

    private string extract_expression(string raw, out string remaining)
    {
        raw = raw.Trim();
        remaining = string.Empty;

        // A string that does not start with "(" is returned whole and leaves nothing remaining;
        // this is why a bare comparison ends the parse.
        if (!raw.StartsWith("("))
        {
            return raw;
        }

        // Advance the first paranthesis
        int paren_count = 0;

        for (int i = 0; i < raw.Length; i++)
        {
            char c = raw[i];
            if (c == '(')
            {
                paren_count++;
                continue;
            }
        
            if (c == ')')
            {
                paren_count--;
        
                // This is the close paren that matches the first open one. The text inside the
                // outer parentheses is returned, and the text after it is left remaining. For
                // example, "(a) && (b)" gives "a" with " && (b)" remaining.
                if (paren_count == 0)
                {
                    remaining = raw.Substring(i + 1);
                    return raw.Substring(1, i - 1);
                }
            }
        }

        // This is reached when the parentheses never balance.
        return null;
    }

    private OperatorType extract_operator(string raw, out string remaining)
    {
        raw = raw.Trim();
        remaining = raw;

        // The operator is the text before the first space. With no space, no operand can follow,
        // so the result is Invalid and remaining is the trimmed input.
        int space_index = raw.IndexOf(" ");
        if (space_index == -1)
        {
            return OperatorType.Invalid;
        }

        remaining = raw.Substring(space_index + 1);
        return get_operator_type(raw.Substring(0, space_index));
    }

    private FunctionalExpression build_expression(string raw)
    {
        raw.Trim();

        // Parse the query LHS
        int space_index = raw.IndexOf(" ");
        if (space_index == -1)
        {
            return null;
        }

        // The query is split only at the first two spaces, so the right-hand query keeps any
        // further spaces. For example, "Name == \"big cat\"" gives the right-hand query "\"big
        // cat\"".
        string query_lhs = raw.Substring(0, space_index);
        raw = raw.Substring(space_index + 1);

        if (string.IsNullOrEmpty(query_lhs))
        {
            return null;
        }

        // Parse the operator
        space_index = raw.IndexOf(" ");

        if (space_index == -1)
        {
            return null;
        }

        string raw_operator = raw.Substring(0, space_index);
        raw = raw.Substring(space_index + 1);

        // Determine the operator type
        OperatorType operator_type = get_operator_type(raw_operator);
        if (operator_type == OperatorType.Invalid)
        {
            return null;
        }

        // Parse the query RHS
        string query_rhs = raw;

        if (string.IsNullOrEmpty(query_rhs))
        {
            return null;
        }

        // RawEvent is passed along with both query strings so that their operands can be resolved
        // against this event.
        return new FunctionalExpression(ID, RawEvent, query_lhs, query_rhs, operator_type);
    }

    public TestState TestState
    { 
        get { return m_test_state; } 
        private set
        {
            // Assigning the same state again returns here, so the completion event cannot fire
            // twice for one change.
            if (m_test_state == value)
            {
                return;
            }

            m_test_state = value;
            // Only the two final states set TimeStamp and notify listeners; moving to Pending or
            // Invalid does neither.
            if (m_test_state != TestState.Passed &&
                m_test_state != TestState.Failed)
            {
                return;
            }

            // Set the time stamp the test was complete.
            TimeStamp = Main.CurrentTime;

            if (on_functional_test_complete_event != null)
            {
                on_functional_test_complete_event(this);
            }
        }
    }

    private TestState m_test_state = TestState.Invalid;
}
