/*
 * Checks an odometer reading entered on a dynamic form, showing a message and returning false on
 * failure and returning true whenever a check does not apply. Depending on the tag's Validate
 * setting, it either compares the reading with the user's latest earlier reading for the current
 * vehicle, or it demands a reading or a written reason. The comparison checks for a drop, an
 * allowed hourly increase and a fuel-consumption range. GetPreviousOdometer supplies the earlier
 * reading from the local database, falling back to refuelling records for refuelling work items. A
 * reason typed into the ValidationReason box lets the user override the checks.
 */
namespace ZenroLin.Mobile.WorkItems
{
    using System;
    using System.Data.SqlServerCe;
    using ZenroLin.Mobile.Configuration;
    using ZenroLin.Mobile.Controls.Xml;
    using ZenroLin.Mobile.Core;

    public static class OdometerReadingExtensionMethods
    {
        /// <summary>
        /// Returns true without any checks when the render control is missing, hidden or disposed,
        /// or when it has no OdometerReading tag.
        /// </summary>
        public static bool ValidateOdometerReading(this DynamicFormWorkItem workItem)
        {
            if (workItem.xmlRenderControl != null && workItem.xmlRenderControl.Visible && !workItem.xmlRenderControl.IsDisposed)
            {
                TagInfo odometerReadingTag = workItem.xmlRenderControl.FindControlTagInfo("OdometerReading");
                if (odometerReadingTag != null)
                {
                    // An empty or null field leaves the value at 0, while non-numeric text makes
                    // Convert.ToInt64 throw out of this method.
                    long odometerValue = 0;
                    if (workItem.xmlRenderControl.Values["OdometerReading"] != null && !string.IsNullOrEmpty(workItem.xmlRenderControl.Values["OdometerReading"].ToString()))
                    {
                        odometerValue = Convert.ToInt64(workItem.xmlRenderControl.Values["OdometerReading"]);

                        // The parsed reading is stored as text in workItem.Data, so Data is
                        // updated even when validation later fails.
                        workItem.Data = odometerValue.ToString();
                    }

                    // 2147483647 is int.MaxValue, which matches the int range that previous
                    // readings are read back as.
                    if (odometerValue > 2147483647)
                    {
                        MessageBox.Show("Odometer Reading must be smaller than 2147483647!");
                        return false;
                    }
                    
                    // The remaining checks run only when AppConfig enables them and the tag's
                    // Validate value starts with "Odo". A Validate value matching neither named
                    // mode accepts the reading.
                    if (AppConfig.DoOdometerReadingValidation)
                    {
                        if (odometerReadingTag != null && odometerReadingTag.Validate != null && odometerReadingTag.Validate.StartsWith("Odo"))
                        {
                            var cntValidationReason = (System.Windows.Forms.TextBox)workItem.xmlRenderControl.Controls.Find("ValidationReason");

                            // A visible, non-empty reason overrides every check below once it
                            // reaches the reason field's MinLength. With a MinLength of 10, "too
                            // low" (7 characters) is rejected.
                            if (cntValidationReason != null && cntValidationReason.Visible && cntValidationReason.Text.Length > 0)
                            {
                                if (cntValidationReason.Text.Length < workItem.xmlRenderControl.FindControlTagInfo("ValidationReason").MinLength)
                                {
                                    MessageBox.Show(string.Format("The reason should be at least {0} characters", workItem.xmlRenderControl.FindControlTagInfo("ValidationReason").MinLength));
                                    return false;
                                }
                                return true;
                            }

                            // OdoAgainstPrevious runs three checks in order and stops at the first
                            // failure. A failure shows a message and reveals and focuses the
                            // reason box, so the user can override on the next attempt.
                            if ("OdoAgainstPrevious".Equals(odometerReadingTag.Validate, StringComparison.OrdinalIgnoreCase))
                            {
                                // 1. Test against previous Odometer Readings
                                var previousOdometer = GetPreviousOdometer(workItem);

                                // With no earlier reading there is nothing to compare, so all
                                // three checks are skipped and the method returns true.
                                if (previousOdometer != null)
                                {
                                    var odoPrev = previousOdometer.Value;
                                    // A null previous value counts as 0 here. A previous reading
                                    // of 50000 with an entered 49900 fails.
                                    if (odometerValue < previousOdometer.Value.GetValueOrDefault())
                                    {
                                        MessageBox.Show(string.Format("Odometer Reading must be greater or equal to the previous Odometer Reading of {0}! Please correct or provide a reason for overriding.", previousOdometer.Value.GetValueOrDefault()));
                                        if (cntValidationReason != null)
                                        {
                                            cntValidationReason.Visible = true;
                                            cntValidationReason.TryFocus();
                                        }
                                        return false;
                                    }
                               
                                    // 2. check estimated hourly increase
                                    if (previousOdometer.Date.HasValue)
                                    {
                                        if (AppConfig.MaxHourlyOdometerReadingIncrease != null)
                                        {
                                            // The stored completion date is subtracted from the
                                            // current UTC time.
                                            var timeDiff = DateTimeUtil.DateTimeUtcNow - previousOdometer.Date.Value;
                                            var hoursDiff = timeDiff.TotalHours;
                                            var maxCap = (int)(hoursDiff * AppConfig.MaxHourlyOdometerReadingIncrease.Value);
                                            if (maxCap < 10) maxCap = 10;
                                            var diff = odometerValue - odoPrev;
                                            if (diff > maxCap && diff != null)
                                            {
                                                MessageBox.Show("The Odometer Reading of falls outside the expected norm, please correct or provide a reason for overriding.");
                                                if (cntValidationReason != null)
                                                {
                                                    cntValidationReason.Visible = true;
                                                    cntValidationReason.TryFocus();
                                                }
                                                return false;
                                            }
                                        }
                                    }
                                    // 3. If we have litres, test fuel consumption
                                    var litres = 0.0;
                                    if (workItem.xmlRenderControl.Values.ContainsKey("Litres") && workItem.xmlRenderControl.Values["Litres"] != null && !string.IsNullOrEmpty(workItem.xmlRenderControl.Values["Litres"].ToString()))
                                    {
                                        litres = Convert.ToDouble(workItem.xmlRenderControl.Values["Litres"]);
                                        var diff = odometerValue - (int)previousOdometer.Value;
                                        var fuelconsumption = diff / litres;
                                        // Increases of 100 or less skip the range check. Zero
                                        // litres makes the ratio infinite, which fails the maximum
                                        // once the increase exceeds 100.
                                        if (diff > 100 && (fuelconsumption < AppConfig.MinFuelConsumption || fuelconsumption > AppConfig.MaxFuelConsumption))
                                        {
                                            MessageBox.Show(string.Format("Fuel Consumption must be between {0} and {1}", AppConfig.MinFuelConsumption, AppConfig.MaxFuelConsumption));
                                            if (cntValidationReason != null)
                                            {
                                                cntValidationReason.Visible = true;
                                                cntValidationReason.TryFocus();
                                            }
                                            return false;
                                        }
                                    }
                                }
                            }
                            else if ("OdoRequired".Equals(odometerReadingTag.Validate, StringComparison.OrdinalIgnoreCase) && cntValidationReason != null)
                            {
                                if (odometerValue > 0)
                                {
                                    return true;
                                }
                                else
                                {
                                    // Works in two rounds. On the first failure, with the reason
                                    // box hidden, it focuses the reading, shows the tag's
                                    // RequiredMessage and reveals the box. On the next attempt, if
                                    // the box is still empty, it warns again and focuses the box.
                                    if (!cntValidationReason.Visible)
                                    {
                                        var cntOdometer = workItem.xmlRenderControl.Controls.Find("OdometerReading");
                                        cntOdometer.TryFocus();
                                        MessageBox.Show(odometerReadingTag.RequiredMessage, "Required",
                                            System.Windows.Forms.MessageBoxButtons.OK,
                                            System.Windows.Forms.MessageBoxIcon.Warning,
                                            System.Windows.Forms.MessageBoxDefaultButton.Button1,
                                            workItem.UIOwner as System.Windows.Forms.Form, 30);
                                        cntValidationReason.Visible = true;
                                    }
                                    else if (string.IsNullOrEmpty(cntValidationReason.Text))
                                    {
                                        MessageBox.Show("Either 'Customer Odometer Reading' or a 'Reason' is Required", "Required",
                                            System.Windows.Forms.MessageBoxButtons.OK,
                                            System.Windows.Forms.MessageBoxIcon.Warning,
                                            System.Windows.Forms.MessageBoxDefaultButton.Button1,
                                            workItem.UIOwner as System.Windows.Forms.Form, 30);
                                        cntValidationReason.TryFocus();
                                    }
                                    else
                                    {
                                        return true;
                                    }
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Finds the current user's most recent reading for their current vehicle, completed no
        /// later than this work item. Editing an older item therefore compares against earlier
        /// readings rather than newer ones. Returns null when nothing matches.
        /// </summary>
        public static Odo GetPreviousOdometer(this DynamicFormWorkItem workItem)
        {
            var dateCompleted = DataAccess.ExecuteScalarParams<DateTime>("SELECT DateCompleted FROM WorkItems WHERE WorkItems.WorkItemGuid = @WorkItemGuid",
                new SqlCeParameter[] { new SqlCeParameter("WorkItemGuid", workItem.WorkItemGuid) });
            // A default DateTime result is replaced by the current UTC time as the cutoff.
            if (dateCompleted == default(DateTime))
            {
                dateCompleted = DateTimeUtil.DateTimeUtcNow;
            }

            // Picks the newest row by DateCompleted with TOP(1). The inner join to Users keeps
            // only work items whose user row exists.
            object[] odoValues = DataAccess.ExecuteObjectArray(@"SELECT TOP(1) OdometerReading, DateCompleted, OdometerReadingGuid 
            FROM (
            SELECT OdometerReadings.OdometerReading, WorkItems.DateCompleted, OdometerReadings.OdometerReadingGuid 
            FROM WorkItems 
	            INNER JOIN OdometerReadings 
		            ON WorkItems.WorkItemGuid = OdometerReadings.WorkItemGuid 
	            INNER JOIN Users
		            ON WorkItems.UserGuid = Users.UserGuid
            WHERE WorkItems.UserGuid = @UserGuid
                AND (@WorkItemGuid = Convert(uniqueidentifier,'00000000-0000-0000-0000-000000000000') OR OdometerReadings.WorkItemGuid <> @WorkItemGuid)
                AND OdometerReadings.VehicleRegNo = @VehicleRegNo
	            AND OdometerReadings.OdometerReading is not null 
	            AND WorkItems.DateCompleted <= @DateCompleted
            ) as x  
            ORDER BY DateCompleted DESC",
                new SqlCeParameter[]
                {
                    new SqlCeParameter("UserGuid", GlobalData.CurrentUser.UserGuid),
                    new SqlCeParameter("WorkItemGuid", workItem.WorkItemGuid),
                    new SqlCeParameter("VehicleRegNo", GlobalData.CurrentUser.VehicleRegNo),
                    new SqlCeParameter("DateCompleted", dateCompleted)
                });

            // Refuelling work items fall back to the Refuelings table, with the same filters, only
            // when the first query returns null.
            if (workItem is RefuelingWorkItem && odoValues == null)
            {
                odoValues = DataAccess.ExecuteObjectArray(@"SELECT TOP(1) OdometerReading, DateCompleted, RefuelingGuid 
            FROM (
            SELECT Refuelings.OdometerReading, WorkItems.DateCompleted, Refuelings.RefuelingGuid 
            FROM WorkItems 
	            INNER JOIN Refuelings 
		            ON WorkItems.WorkItemGuid = Refuelings.WorkItemGuid 
	            INNER JOIN Users
		            ON WorkItems.UserGuid = Users.UserGuid
            WHERE WorkItems.UserGuid = @UserGuid
                AND (@WorkItemGuid = Convert(uniqueidentifier,'00000000-0000-0000-0000-000000000000') OR Refuelings.WorkItemGuid <> @WorkItemGuid)
                AND Refuelings.VehicleRegNo = @VehicleRegNo
	            AND Refuelings.OdometerReading is not null 
	            AND WorkItems.DateCompleted <= @DateCompleted
            ) as x  
            ORDER BY DateCompleted DESC",
                    new SqlCeParameter[]
                    {
                        new SqlCeParameter("UserGuid", GlobalData.CurrentUser.UserGuid),
                        new SqlCeParameter("WorkItemGuid", workItem.WorkItemGuid),
                        new SqlCeParameter("VehicleRegNo", GlobalData.CurrentUser.VehicleRegNo),
                        new SqlCeParameter("DateCompleted", dateCompleted)
                    });
            }

            if (odoValues != null && odoValues.Length > 0)
            {
                // Only the reading and its completion date are used, and the GUID in the third
                // column is ignored.
                return new Odo
                {
                    Value = ZenroLin.Mobile.CoreConvert.ChangeType<int?>(odoValues[0]),
                    Date = ZenroLin.Mobile.CoreConvert.ChangeType<DateTime?>(odoValues[1])
                };
            }
            return null;
        }

        /// <summary>
        /// Holds a previous reading and the completion date of its work item. The drop check treats
        /// a null Value as 0, and a null Date skips the hourly check.
        /// </summary>
        public class Odo
        {
            public int? Value { get; set; }

            public DateTime? Date { get; set; }
        }
    }
}
