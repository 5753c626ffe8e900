/*
 * Carries an extended field's id and description, and Display sets the description's label.
 */
using System.ComponentModel.DataAnnotations;
using Selvenor.Smartscan.Models;

namespace Selvenor.Smartscan.Services.Models
{
    public class ExtFieldDto
    {
        public int Id { get; set; }

        [Display(Name = "Description")]
        public string Description { get; set; }
    }
}
