/*
 * Hands out one Resources instance per factory, created on the first read of the Resources
 * property and reused afterwards.
 */
namespace Zenvovan.RadikoButton.Resources
{
    public class ResourceFactory
    {
        private Resources _resouorces = null;
        public Resources Resources
        {
            get 
            {
                if (_resouorces == null)
                {
                    _resouorces = new Resources();
                }
                return _resouorces;
            }
        }
      }
}
