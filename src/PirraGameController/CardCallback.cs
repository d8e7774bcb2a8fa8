using PirraGameModel;

namespace PirraGameController
{
    /// <summary>
    /// Receives a card's tap (select), its drag upward (marched) and any other drag (reposition).
    /// </summary>
    public interface CardCallback
    {
        void select(Card Card);

        void marched(Card Card);

        void reposition();
    }
}
