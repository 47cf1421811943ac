/*
 * Declares a driver class whose Init method has an empty body.
 */
namespace KkmDriver
{
    class StrihmDriver
    {
        public void Init()
        {

        }

    }
}
