/*
 * Declares an internal QCamUtils class holding only an empty parameterless constructor.
 */
namespace QCamManagedDriver
{
    internal class QCamUtils
    {
        public QCamUtils()
        {

        }
    }



}
