/*
 * Non-generic view of a stored value: typed read, runtime type and text.
 */
using System;

namespace TalbeVik
{
    internal interface TreeNodeSerializer
    {
        VALUE_TYPE GetValue<VALUE_TYPE>();

        Type GetValueType();

        string GetValueAsString();
    }
}
