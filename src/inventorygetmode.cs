/*
 * Each value is a letter's character code, so casting to char gives the letter, e.g. Uid gives
 * 'i'.
 */
namespace Quabera
{
    public enum InventoryGetMode
    {
        All = 'a',
        Counter = 'c',
        SpecialFunction = 'd',
        Uid = 'i',
        Localization = 'l',
        AntennaPorts = 'p',
        ResponseSignal = 'r',
    }
}
