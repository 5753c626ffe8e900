/*
 * Carries one extended field answer for item display, with its units of measurement.
 */
using System;

namespace Selvenor.Smartscan.ViewModels
{
    public class ItemShowExtFieldDto
    {
        public Guid Id { get; set; }

        public string Description { get; set; }

        public string Answer { get; set; }

        public string UnitsOfMeasurement { get; set; }
    }
}
