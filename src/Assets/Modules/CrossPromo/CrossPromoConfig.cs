/*
 * Builds the set of cross-promotion entries from a parsed JSON dictionary and lists the ones
 * switched on. Each entry under "promotions" is keyed by app name and kept only if it parses.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace Assets.Modules.CrossPromo
{
    public partial class CrossPromoConfig : IDictionarySerializable
    {
        private Dictionary<string, CrossPromoConfigItem> _items = new Dictionary<string, CrossPromoConfigItem>();

        public CrossPromoConfig()
        {
        }

        public bool Deserialize(Dictionary<string, object> dict)
        {
            try
            {
                // A missing "promotions" key or a non-object value throws, and the method returns
                // false; entries from an earlier call stay in _items.
                var promotions = (Dictionary<string, object>) dict["promotions"];
                foreach (var o in promotions)
                {
                    CrossPromoConfigItem crossPromoConfigItem = new CrossPromoConfigItem(o.Key);
                    // A failed entry is skipped without failing the whole load. An entry that is
                    // not an object reaches Deserialize as null, which throws inside that method's
                    // try and returns false.
                    if (crossPromoConfigItem.Deserialize(o.Value as Dictionary<string, object>))
                        _items[o.Key] = crossPromoConfigItem;
                }

                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        public IEnumerable<CrossPromoConfigItem> EnabledItems()
        {
            return _items.Where(i => i.Value.Enabled).Select(i => i.Value);
        }
    }
}
