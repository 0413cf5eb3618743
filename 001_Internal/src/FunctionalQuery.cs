using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A single operand of a test expression. It resolves to exactly one of four kinds: a constant, a
/// helper function call, an event data key (optionally drilling into a property), or a gameplay
/// statistic. Its QueryType fixes which get_ accessor returns a value (an Int one answers
/// get_double too).
/// </summary>
public class FunctionalQuery
{
    // Object format. Allows accessing custom properties through reflection.
    private PropertyInfo m_property_info = null;

    // Methods format. Use a key word to call a corresponding method.
    private string m_function_call = null;
    private string m_param = null;

    // Variable format. Resolved at run time.
    private string m_object_key = null;

    private int m_functional_test_id = 0;

    // Const format. Use the raw value as the query result.
    private string m_const_string = null;
    private double m_const_double = 0.00;
    private int m_const_int = 0;
    private bool m_const_bool = false;
    private bool m_is_const = false;

    /*-------------------------------------------------------------------
    | Public API
    -------------------------------------------------------------------*/
    private QueryType m_query_type = QueryType.Invalid;
    private LineageType m_lineage_type = LineageType.Invalid;
    private StatisticType m_statistic_type = StatisticType.Invalid;


    public FunctionalQuery(int functional_test_id, string raw_event, string raw_query)
    {
        m_functional_test_id = functional_test_id;
        RawQuery = raw_query;

        if (string.IsNullOrEmpty(raw_query))
        {
            return;
        }

        int param_index = raw_query.IndexOf("[");
        if (param_index != -1)
        {
            // A ']' appearing before '[' (or missing, since IndexOf returns -1) leaves the query
            // invalid.
            if (raw_query.IndexOf("]") < param_index)
            {
                return;
            }

            // Strips the bracketed part by assuming ']' is the last character: for
            // "Damage[Health]" param_index is 6 and the length taken is 14 - 8 = 6, giving
            // "Health". Anything after ']' would end up inside the parameter.
            m_param = raw_query.Substring(param_index + 1, raw_query.Length - (param_index + 2));
            raw_query = raw_query.Substring(0, param_index);
        }

        // All queries can be represented as <X>[<param>] where the second bracket field is optional depending on the
        // query type.
        parse_function_info(raw_event, raw_query);
        // The parsers run in a fixed priority order and each returns at once if an earlier one
        // already set IsValid, so a name registered as both a function call and an object type
        // resolves as the function.
        parse_object_info(raw_event, raw_query);
        parse_enum(raw_query);
        parse_statistic(raw_query);
        // Const parsing runs last so that event keys, enum names and statistic names win over
        // being read as bare string constants.
        parse_const_value(raw_query);
    }

    // The RHS query from a expression. 
    // query1_result && query2_result ( LHS && RHS )
    // query1_result == query2_result ( LHS == RHS )
    // query1_result && !query2_result ( LHS && RHS )
    public bool exec(FunctionalQuery query_rhs, OperatorType operator_type, Dictionary<string, object> data = null)
    {
        if (!IsValid)
        {
            return false;
        }

        if (query_rhs == null)
        {
            return false;
        }

        if (query_rhs.QueryType != this.QueryType && !(IsNumber && query_rhs.IsNumber))
        {
            return false;
        }

        if (!query_rhs.IsValid)
        {
            return false;
        }

        // An Int query meets a Double one where an int value is compared with a whole constant
        // (which parses as Double): the two are compared as doubles.
        switch (query_rhs.QueryType != this.QueryType ? QueryType.Double : this.QueryType)
        {
            case QueryType.Bool:
                return exec_bool(query_rhs, data, operator_type);

            case QueryType.Double:
                return exec_double(query_rhs, data, operator_type);

            case QueryType.Int:
                return exec_int(query_rhs, data, operator_type);

            case QueryType.String:
                return exec_string(query_rhs, data, operator_type);
        }

        return false;
    }

    public bool IsValid
    {
        get;
        private set;
    }

    public QueryType QueryType
    {
        get { return m_query_type; }
    }

    public bool IsNumber
    {
        get { return m_query_type == QueryType.Int || m_query_type == QueryType.Double; }
    }

    public string RawQuery
    {
        get;
        private set;
    }

    private bool exec_bool(FunctionalQuery query_rhs, Dictionary<string, object> data, OperatorType operator_type)
    {
        bool? result_lhs = get_bool(data);
        if (!result_lhs.HasValue)
        {
            return false;
        }

        bool? result_rhs = query_rhs.get_bool(data);
        if (!result_rhs.HasValue)
        {
            return false;
        }

        switch (operator_type)
        {
            case OperatorType.And:
                return result_lhs.Value && result_rhs.Value;

            case OperatorType.Equals:
                return result_lhs.Value == result_rhs.Value;

            case OperatorType.NotEquals:
                return result_lhs.Value != result_rhs.Value;

            case OperatorType.Or:
                return result_lhs.Value || result_rhs.Value;
        }

        return false;
    }

    private bool exec_double(FunctionalQuery query_rhs, Dictionary<string, object> data, OperatorType operator_type)
    {
        double? result_lhs = get_double(data);
        if (!result_lhs.HasValue)
        {
            return false;
        }

        double? result_rhs = query_rhs.get_double(data);
        if (!result_rhs.HasValue)
        {
            return false;
        }

        switch (operator_type)
        {
            case OperatorType.Equals:
                // Doubles count as equal when they lie within 0.1 of each other, so 2.95 == 3.0
                // passes. NotEquals uses the same tolerance.
                return MathHelperZoo.approximately(result_lhs, result_rhs, 0.1);

            case OperatorType.GreaterThan:
                return result_lhs > result_rhs;

            case OperatorType.GreaterThanEqual:
                return result_lhs >= result_rhs;

            case OperatorType.LessThan:
                return result_lhs < result_rhs;

            case OperatorType.LessThanEqual:
                return result_lhs <= result_rhs;

            case OperatorType.NotEquals:
                return !MathHelperZoo.approximately(result_lhs, result_rhs, 0.1);
        }

        return false;
    }

    private bool exec_int(FunctionalQuery query_rhs, Dictionary<string, object> data, OperatorType operator_type)
    {
        int? result_lhs = get_int(data);
        if (!result_lhs.HasValue)
        {
            return false;
        }

        int? result_rhs = query_rhs.get_int(data);
        if (!result_rhs.HasValue)
        {
            return false;
        }

        switch (operator_type)
        {
            case OperatorType.Equals:
                return result_lhs == result_rhs;

            case OperatorType.GreaterThan:
                return result_lhs > result_rhs;

            case OperatorType.GreaterThanEqual:
                return result_lhs >= result_rhs;

            case OperatorType.LessThan:
                return result_lhs < result_rhs;

            case OperatorType.LessThanEqual:
                return result_lhs <= result_rhs;

            case OperatorType.NotEquals:
                return result_lhs != result_rhs;
        }

        return false;
    }

    private bool exec_string(FunctionalQuery query_rhs, Dictionary<string, object> data, OperatorType operator_type)
    {
        string result_lhs = get_string(data);
        if (result_lhs == null)
        {
            return false;
        }

        string result_rhs = query_rhs.get_string(data);
        if (result_rhs == null)
        {
            return false;
        }

        switch (operator_type)
        {
            case OperatorType.Equals:
                return result_lhs == result_rhs;

            case OperatorType.NotEquals:
                return result_lhs != result_rhs;
        }

        return false;
    }

    // query.Result == true
    // // query1.Result == true && query2.Result == true
    public bool? get_bool(Dictionary<string, object> data = null)
    {
        if (this.QueryType != QueryType.Bool)
        {
            return null;
        }

        if (m_is_const)
        {
            return m_const_bool;
        }

        // Statistics always parse as Double, so a statistic can never produce a bool.
        if (m_statistic_type != StatisticType.Invalid)
        {
            return null;
        }

        if (!string.IsNullOrEmpty(m_function_call))
        {
            bool result = false;
            // On failure the helper leaves no usable result, so null is returned instead of the
            // default false.
            if (FunctionalTestManager.exec_function_call(m_function_call, m_param, out result))
            {
                return result;
            }

            return null;
        }

        // If the data is not supplied, then we cannot resolve the value.
        if (data == null)
        {
            return null;
        }

        // If the object key does not exist, then we cannot resolve the value.
        object raw = null;
        // m_object_key is set only by parse_object_info. For function-call queries it stays null,
        // but those return before this point.
        if (!data.TryGetValue(m_object_key, out raw))
        {
            return null;
        }

        // If the value already is a bool, then that is our result.
        if (raw is bool)
        {
            return (bool)raw;
        }

        // If we don't have a property here, then we cannot resolve the value.
        if (m_property_info == null)
        {
            return null;
        }

        // The cast throws if the property returns something other than bool. parse_object_info has
        // already matched the QueryType to the property type.
        return (bool)m_property_info.GetValue(raw, null);
    }

    public double? get_double(Dictionary<string, object> data = null)
    {
        // An Int query answers as a double where it is compared with a Double one (see exec).
        if (this.QueryType == QueryType.Int)
        {
            return get_int(data);
        }

        if (this.QueryType != QueryType.Double)
        {
            return null;
        }

        if (m_is_const)
        {
            return m_const_double;
        }

        if (m_statistic_type != StatisticType.Invalid)
        {
            // With no lineage given, a globally supported statistic is read globally; otherwise it
            // is read for the active lineage. With a lineage given, the reverse fallback applies.
            if (m_lineage_type == LineageType.Invalid)
            {
                return Statistics.is_statistic_supported_globaly(m_statistic_type) ? Statistics.get_statistic(m_statistic_type) :
                                                                                     Statistics.get_statistic(LineageManager.ActiveLineageType, m_statistic_type);
            }

            return Statistics.is_statistic_supported(m_lineage_type, m_statistic_type) ? Statistics.get_statistic(m_lineage_type, m_statistic_type) :
                                                                                         Statistics.get_statistic(m_statistic_type);
        }

        // Only bool function calls are carried out (FunctionalTestManager.exec_function_call), so a
        // function-call query cannot be resolved here.
        if (!string.IsNullOrEmpty(m_function_call))
        {
            return null;
        }

        // If the data is not supplied, then we cannot resolve the value.
        if (data == null)
        {
            return null;
        }

        // If the object key does not exist, then we cannot resolve the value.
        object raw = null;
        if (!data.TryGetValue(m_object_key, out raw))
        {
            return null;
        }

        // If the value already is a double, then that is our result.
        if (raw is double)
        {
            return (double)raw;
        }

        // If we don't have a property here, then we cannot resolve the value.
        if (m_property_info == null)
        {
            return null;
        }

        return (double)m_property_info.GetValue(raw, null);
    }

    public int? get_int(Dictionary<string, object> data = null)
    {
        if (this.QueryType != QueryType.Int)
        {
            return null;
        }

        // A constant that parsed as an integer still becomes Double, because double.TryParse is
        // tried first in parse_const_value. Int constants therefore never occur from that path;
        // an Int query and a whole constant are compared as doubles (see exec).
        if (m_is_const)
        {
            return m_const_int;
        }

        if (m_statistic_type != StatisticType.Invalid)
        {
            return null;
        }

        // If the data is not supplied, then we cannot resolve the value.
        if (data == null)
        {
            return null;
        }

        // If the object key does not exist, then we cannot resolve the value.
        object raw = null;
        if (!data.TryGetValue(m_object_key, out raw))
        {
            return null;
        }

        // If the value already is a int, then that is our result.
        if (raw is int)
        {
            return (int)raw;
        }

        // If we don't have a property here, then we cannot resolve the value.
        if (m_property_info == null)
        {
            return null;
        }

        return (int)m_property_info.GetValue(raw, null);
    }

    public string get_string(Dictionary<string, object> data = null)
    {
        if (this.QueryType != QueryType.String)
        {
            return null;
        }

        if (m_is_const)
        {
            return m_const_string;
        }

        if (m_statistic_type != StatisticType.Invalid)
        {
            return null;
        }

        // Only bool function calls are carried out (FunctionalTestManager.exec_function_call), so a
        // function-call query cannot be resolved here.
        if (!string.IsNullOrEmpty(m_function_call))
        {
            return null;
        }

        // If the data is not supplied, then we cannot resolve the value.
        if (data == null)
        {
            return null;
        }

        // If the object key does not exist, then we cannot resolve the value.
        object raw = null;
        if (!data.TryGetValue(m_object_key, out raw))
        {
            return null;
        }

        // If the value already is a string, then that is our result.
        if (raw is string)
        {
            return (string)raw;
        }

        // If we don't have a property here, then we cannot resolve the value.
        if (m_property_info == null)
        {
            return null;
        }

        // The data type doesn't matter here, since we want a string.
        return m_property_info.GetValue(raw, null).ToString();
    }

    private void parse_const_value(string raw_query)
    {
        if (IsValid)
        {
            return;
        }

        if (string.IsNullOrEmpty(raw_query))
        {
            return;
        }

        raw_query = raw_query.Trim();

        // Parsing raw string queries
        if (raw_query.StartsWith("\"") &&
            raw_query.EndsWith("\""))
        {
            m_query_type = QueryType.String;
            // Removes every quote, including any inner ones, not just the surrounding pair.
            m_const_string = raw_query.Replace("\"", string.Empty);
            m_is_const = true;
            IsValid = true;
            return;
        }

        // Ignore the query if the character '.' occurs more than once
        if (raw_query.IndexOf(".") != raw_query.LastIndexOf("."))
        {
            return;
        }

        // All const queries must contain only numbers, characters, or the '.' character.
        for (int i = 0; i < raw_query.Length; i++)
        {
            char c = raw_query[i];
            if (!char.IsLetterOrDigit(c) && c != '.')
            {
                return;
            }
        }

        // parsing  primitive queries
        if (double.TryParse(raw_query, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out m_const_double))
        {
            m_query_type = QueryType.Double;
        }
        else if (int.TryParse(raw_query, out m_const_int))
        {
            m_query_type = QueryType.Int;
        }
        else if (bool.TryParse(raw_query, out m_const_bool))
        {
            m_query_type = QueryType.Bool;
        }
        else
        {
            m_const_string = raw_query;
            m_query_type = QueryType.String;
        }

        m_is_const = true;
        IsValid = true;
    }

    private void parse_enum(string raw_query)
    {
        if (IsValid)
        {
            return;
        }

        raw_query = raw_query.Trim();

        // Ignore const digits
        int const_value = -1;
        // Plain integers are skipped because Enum.Parse would accept a numeric string as an
        // undefined enum value.
        if (int.TryParse(raw_query, out const_value))
        {
            return;
        }

        string parsed_raw_query = null;
        // The first enum type in ENUM_LIST that accepts the name wins. The value is normalised to
        // its declared spelling, matching case-insensitively.
        for (int i = 0; i < TestConst.ENUM_LIST.Length; i++)
        {
            try
            {
                parsed_raw_query = System.Enum.Parse(TestConst.ENUM_LIST[i], raw_query, true).ToString();
                break;
            }
            catch
            {
                continue;
            }
        }

        if (string.IsNullOrEmpty(parsed_raw_query))
        {
            return;
        }

        m_query_type = QueryType.String;
        m_const_string = parsed_raw_query;
        m_is_const = true;
        IsValid = true;
    }

    private void parse_function_info(string raw_event, string raw_query)
    {
        if (IsValid)
        {
            return;
        }

        // Disallow function calls without parameters
        if (string.IsNullOrEmpty(m_param))
        {
            return;
        }

        raw_event = raw_event.Trim();
        raw_query = raw_query.Trim();

        Type parameter_type = null;
        if (!TestConst.FUNCTION_CALLS.TryGetValue(raw_query, out parameter_type))
        {
            return;
        }

        // We have a predetermined set of types that we allow to be resolved as property info values.
        if (parameter_type == typeof(int))
        {
            m_query_type = QueryType.Int;
        }
        else if (parameter_type == typeof(double))
        {
            m_query_type = QueryType.Double;
        }
        else if (parameter_type == typeof(bool))
        {
            m_query_type = QueryType.Bool;
        }
        else if (parameter_type == typeof(string) || parameter_type.BaseType == typeof(System.Enum))
        {
            m_query_type = QueryType.String;
        }
        else
        {
            return;
        }

        // Ensure the parameter names a resolvable type.
        if (System.Type.GetType(m_param) == null)
        {
            return;
        }

        m_function_call = raw_query;
        IsValid = true;
    }

    private void parse_object_info(string raw_event, string raw_query)
    {
        if (IsValid)
        {
            return;
        }

        raw_event = raw_event.Trim();
        raw_query = raw_query.Trim();

        Type raw_obj_type = null;
        if (!TestConst.OBJECT_TYPES.TryGetValue(raw_query, out raw_obj_type))
        {
            return;
        }

        List<string> event_params = null;
        if (!TestConst.EVENT_PARAMS.TryGetValue(raw_event, out event_params))
        {
            return;
        }

        // The key must be one of the parameters declared for this event, so the data dictionary
        // passed for that event is expected to contain it.
        if (!event_params.Contains(raw_query))
        {
            return;
        }

        // We have a predetermined set of types that we allow to be resolved as property info values.
        if (raw_obj_type == typeof(int))
        {
            m_query_type = QueryType.Int;
        }
        else if (raw_obj_type == typeof(double))
        {
            m_query_type = QueryType.Double;
        }
        else if (raw_obj_type == typeof(bool))
        {
            m_query_type = QueryType.Bool;
        }
        else if (raw_obj_type == typeof(string) || raw_obj_type.BaseType == typeof(System.Enum))
        {
            m_query_type = QueryType.String;
        }
        else
        {
            if (string.IsNullOrEmpty(m_param))
            {
                return;
            }

            m_property_info = raw_obj_type.GetProperty(m_param);
            if (m_property_info == null)
            {
                return;
            }

            // We have a predetermined set of types that we allow to be resolved as property info values.
            if (m_property_info.PropertyType == typeof(int))
            {
                m_query_type = QueryType.Int;
            }
            else if (m_property_info.PropertyType == typeof(double))
            {
                m_query_type = QueryType.Double;
            }
            else if (m_property_info.PropertyType == typeof(bool))
            {
                m_query_type = QueryType.Bool;
            }
            else if (m_property_info.PropertyType == typeof(string) || m_property_info.PropertyType.BaseType == typeof(System.Enum))
            {
                m_query_type = QueryType.String;
            }
            else
            {
                return;
            }
        }

        m_object_key = raw_query;
        IsValid = true;
    }

    // StasticType[ lineage type ] 
    private void parse_statistic(string raw_query)
    {
        if (IsValid)
        {
            return;
        }

        raw_query = raw_query.Trim();

        // Ignore const digits
        int const_value = -1;
        if (int.TryParse(raw_query, out const_value))
        {
            return;
        }

        LineageType lineage_type = LineageType.Invalid;
        StatisticType statistics_type = StatisticType.Invalid;

        try
        {
            statistics_type = (StatisticType)System.Enum.Parse(typeof(StatisticType), raw_query, true);
        }
        catch
        {
            return;
        }

        if (statistics_type == StatisticType.Invalid)
        {
            return;
        }

        if (!string.IsNullOrEmpty(m_param))
        {
            // An optional parameter restricts the statistic to one lineage. An unknown lineage
            // name invalidates the query.
            lineage_type = EnumHelper.get_lineage_type(m_param);
            if (lineage_type == LineageType.Invalid)
            {
                return;
            }
        }

        if (lineage_type != LineageType.Invalid && !Statistics.is_statistic_supported(lineage_type, statistics_type))
        {
            return;
        }

        // Every statistic is compared as a double.
        m_query_type = QueryType.Double;
        m_lineage_type = lineage_type;
        m_statistic_type = statistics_type;

        IsValid = true;
    }
}
