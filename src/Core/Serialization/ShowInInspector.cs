/*
 * Marks a member with display settings: an optional label, a tooltip, a read-only flag and a
 * fixed-array-size flag. Every constructor funnels into the four-argument one, so omitted values
 * take its defaults.
 */
using System;

namespace Core.Serialization
{
	public class ShowInInspector : Attribute
	{
        public ShowInInspector() : this(false) { }

        /// <summary>
        /// Leaves both FieldName and ToolTip null, while the three-argument form defaults the
        /// tooltip to an empty string.
        /// </summary>
        public ShowInInspector(bool readOnly) : this(null, null, readOnly) { }

        public ShowInInspector(string fieldName, string toolTip = "", bool readOnly = false) : this(fieldName, toolTip, readOnly, false) { }

        public ShowInInspector(string fieldName, string toolTip, bool readOnly, bool staticArraySize)
		{
            FieldName = fieldName;
            ToolTip = toolTip;
            ReadOnly = readOnly;
            StaticArraySize = staticArraySize;
		}

        public string FieldName { get; set; }
        public string ToolTip { get; protected set; }
        public bool ReadOnly { get; set; }
        public bool StaticArraySize { get; set; }
	}
}
