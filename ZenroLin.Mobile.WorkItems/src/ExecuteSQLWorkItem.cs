/*
 * Executes one SQL statement built from the SQLQuery template, all of it in DoWork.
 * {WorkItemGuid}, {ParentWorkItemGuid} and {UserGuid} are replaced as plain text. When
 * ReplaceFromSQLQuery is set, it runs with the same replacements, and each column of its first row
 * fills a matching {ColumnName} placeholder. Save and Delete have empty bodies.
 */
using System;
using System.Data;
using ZenroLin.Mobile.Controls;
using ZenroLin.Mobile.Core;
using ZenroLin.Shared.Enums;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using ZenroLin.Mobile.Configuration;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(enumWorkItemTypes.ExecuteSQL)]
    public class ExecuteSQLWorkItem : WorkItemBase
    {
        public string SQLQuery { get; set; }
        public string ReplaceFromSQLQuery { get; set; }

        protected override void DoWork()
        {
            if (!string.IsNullOrEmpty(SQLQuery))
            {
                // Guids are inserted in their default hyphenated form; nothing is parameterised,
                // so the template must supply any quotes around them.
                string sqlQuery = SQLQuery.Replace("{WorkItemGuid}", WorkItemGuid.ToString()).Replace("{ParentWorkItemGuid}", ParentWorkItemGuid.ToString()).Replace("{UserGuid}", GlobalData.CurrentUser.UserGuid.ToString());

                if (!string.IsNullOrEmpty(ReplaceFromSQLQuery))
                {
                    Dictionary<string, object> fields = new Dictionary<string, object>();
                    using (SqlCeResultSet rs = DataAccess.ExecuteResultSet(ReplaceFromSQLQuery.Replace("{WorkItemGuid}", WorkItemGuid.ToString()).Replace("{ParentWorkItemGuid}", ParentWorkItemGuid.ToString()).Replace("{UserGuid}", GlobalData.CurrentUser.UserGuid.ToString())))
                    {
                        // Only the first row is read. With no rows, fields stays empty and any
                        // column placeholders are left in the query unchanged.
                        if (rs.Read())
                        {
                            for (int i = 0; i < rs.FieldCount; i++)
                            {
                                fields[rs.GetName(i)] = rs.GetValue(i);
                            }
                        }
                    }

                    foreach (KeyValuePair<string, object> entry in fields)
                    {
                        string key = "{" + entry.Key + "}";

                        // For a null value, a quoted placeholder is replaced first, so "X = '{X}'"
                        // becomes "X = null" (SQL NULL, not the text 'null'). Any unquoted
                        // occurrences are then replaced as well.
                        if(entry.Value == null || entry.Value == DBNull.Value)
                        {
                            sqlQuery = sqlQuery.Replace("'" + key + "'", "null");
                            sqlQuery = sqlQuery.Replace(key, "null");
                        }
                        else
                        { 
                            // Booleans become 1 or 0. Other values use ToString under the current
                            // culture with single quotes doubled, so it's becomes it''s; the
                            // quotes around the value come from the template.
                            sqlQuery = sqlQuery.Replace(key, entry.Value == null || entry.Value == DBNull.Value ? "null" : (entry.Value is bool? Convert.ToInt32(entry.Value).ToString() : entry.Value.ToString().Replace("'", "''")));
                        }
                    }
                }

                DataAccess.ExecuteNonQuery(sqlQuery);
            }
        }

        public override void Save()
        {

        }

        public override void Delete()
        {

        }
    }
}
