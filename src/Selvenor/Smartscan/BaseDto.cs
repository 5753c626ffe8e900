/*
 * Abstract base with only a protected constructor, so only subclasses get instantiated.
 */
namespace Selvenor.Smartscan
{
    public abstract class BaseDto
    {
        #region Constructors

        protected BaseDto()
        {
        }

        #endregion
    }
}
