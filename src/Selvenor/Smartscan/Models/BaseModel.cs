/*
 * Empty common base class of the SQLite model types; it adds no columns.
 */
using SQLite;

namespace Selvenor.Smartscan.Models
{
    public class BaseModel
    {
        public BaseModel()
        {

        }
    }
}
