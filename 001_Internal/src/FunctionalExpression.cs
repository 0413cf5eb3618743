/*
 * Evaluates a tree of pass/fail tests. Leaf nodes compare two queries built from the same raw
 * event, and inner nodes combine two child expressions with And or Or. Each constructor leaves the
 * node Invalid unless its inputs pass its checks, and only then sets it to Pending. Calling exec
 * on the root runs the children first, passing them the same data dictionary, and then sets this
 * node's TestState from their results. An Invalid node keeps its state and does nothing.
 */
using System.Collections.Generic;

public class FunctionalExpression
{
    /// <summary>
    /// Passed on to both FunctionalQuery constructors; nothing else here reads it.
    /// </summary>
    private int FunctionalTestID;

    /// <summary>
    /// Set only by the query constructor; when both queries are non-null, exec treats the node as a
    /// leaf.
    /// </summary>
    private FunctionalQuery m_query_lhs = null;
    private FunctionalQuery m_query_rhs = null;

    /// <summary>
    /// Set only by the composite constructor; exec runs both children before combining their
    /// states.
    /// </summary>
    private FunctionalExpression m_expression_lhs = null;
    private FunctionalExpression m_expression_rhs = null;

    private OperatorType m_operator_type = OperatorType.Invalid;

    private global::TestState m_test_state = global::TestState.Invalid;
    public TestState TestState { get { return m_test_state; } }

    /// <summary>
    /// The expression becomes Pending only when both queries are valid and of the same query type,
    /// or both numbers (Int and Double). Otherwise it stays Invalid and exec does nothing.
    /// </summary>
    public FunctionalExpression(int functional_test_id, string raw_event, string lhs, string rhs, OperatorType operator_type)
    {
        FunctionalTestID = functional_test_id;

        if (operator_type == OperatorType.Invalid)
        {
            return;
        }

        // Both queries are built before any check, so these fields can be non-null while the node
        // stays Invalid; exec still returns early because of its state check.
        m_query_lhs = new FunctionalQuery(FunctionalTestID, raw_event, lhs);
        m_query_rhs = new FunctionalQuery(FunctionalTestID, raw_event, rhs);

        if (m_query_lhs.IsValid == false || m_query_lhs.QueryType == QueryType.Invalid)
        {
            return;
        }

        if (m_query_rhs.IsValid == false || m_query_rhs.QueryType == QueryType.Invalid)
        {
            return;
        }

        if (m_query_lhs.QueryType != m_query_rhs.QueryType && !(m_query_lhs.IsNumber && m_query_rhs.IsNumber))
        {
            return;
        }

        // The operator and Pending state are assigned last, so any early return above also leaves
        // m_operator_type Invalid.
        m_operator_type = operator_type;
        m_test_state = global::TestState.Pending;
    }

    public FunctionalExpression(int functional_test_id, FunctionalExpression lhs, FunctionalExpression rhs, OperatorType operator_type)
    {
        FunctionalTestID = functional_test_id;

        if (operator_type == OperatorType.Invalid)
        {
            return;
        }

        // A null child leaves the node Invalid. The children's states are not checked, so an
        // Invalid child is accepted and later counts as not Passed.
        if (lhs == null)
        {
            return;
        }

        if (rhs == null)
        {
            return;
        }

        m_expression_lhs = lhs;
        m_expression_rhs = rhs;
        m_operator_type = operator_type;
        m_test_state = global::TestState.Pending;
    }

    public void exec(Dictionary<string, object> data = null)
    {
        if (m_test_state == global::TestState.Invalid)
        {
            return;
        }

        if (m_query_lhs != null && m_query_rhs != null)
        {
            // The left query compares itself against the right one using the stored operator; true
            // maps to Passed and false to Failed.
            m_test_state = m_query_lhs.exec(m_query_rhs, m_operator_type, data) ? global::TestState.Passed : global::TestState.Failed;
            return;
        }

        if (m_expression_lhs == null && m_expression_lhs == null)
        {
            m_test_state = global::TestState.Invalid;
            return;
        }

        // Both children run even when the left result already decides the outcome, so each child's
        // TestState is refreshed on every exec.
        m_expression_lhs.exec(data);
        m_expression_rhs.exec(data);

        // Only And and Or change the state; any other operator leaves this node at its previous
        // state, for example Pending on the first run.
        switch (m_operator_type)
        {
            case OperatorType.And:
                m_test_state = (m_expression_lhs.TestState == global::TestState.Passed && m_expression_rhs.TestState == global::TestState.Passed) ? global::TestState.Passed : global::TestState.Failed;
                break;

            case OperatorType.Or:
                m_test_state = (m_expression_lhs.TestState == global::TestState.Passed || m_expression_rhs.TestState == global::TestState.Passed) ? global::TestState.Passed : global::TestState.Failed;
                break;
        }
    }
}
