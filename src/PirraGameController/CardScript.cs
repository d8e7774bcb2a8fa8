using UnityEngine;

using PirraGameModel;

namespace PirraGameController
{
    /// <summary>
    /// A card on the table: shows its front or its back and, while enabled, turns a tap into
    /// Listener.select, a drag upward into Listener.marched and any other drag into
    /// Listener.reposition.
    /// </summary>
    public class CardScript : MonoBehaviour
    {
        private const float SELECT_OFFSET = 30f;
        private const float MARCH_DISTANCE = 100f;

        public Sprite front;

        public Sprite back;

        private Card card;

        public Card Card
        {
            set { card = value; }
            get { return card; }
        }

        private CardCallback listener;

        public CardCallback Listener
        {
            set { listener = value; }
            get { return listener; }
        }

        private bool inputEnabled;
        private bool selected;
        private bool pressed;
        private bool dragged;
        private Vector3 beginPosition;

        public void open()
        {
            GetComponent<SpriteRenderer>().sprite = front;
        }

        // Cards are closed when they go back to the deck, so the board highlight goes too.
        public void close()
        {
            GetComponent<SpriteRenderer>().sprite = back;
            unselectOnBoard();
        }

        public void enable()
        {
            inputEnabled = true;
        }

        // The owner clears its own selection whenever it disables the hand.
        public void disable()
        {
            inputEnabled = false;
            selected = false;
            pressed = false;
        }

        public void select()
        {
            selected = true;
            Vector3 position = transform.position;
            transform.position = new Vector3(position.x, position.y + SELECT_OFFSET, position.z);
        }

        // The owner puts the hand back in place before it unselects a card.
        public void unselect()
        {
            selected = false;
        }

        public void selectOnBoard()
        {
            GetComponent<SpriteRenderer>().color = Color.yellow;
        }

        public void unselectOnBoard()
        {
            GetComponent<SpriteRenderer>().color = Color.white;
        }

        void OnMouseDown()
        {
            if (!inputEnabled)
            {
                return;
            }

            pressed = true;
            dragged = false;
            beginPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }

        void OnMouseDrag()
        {
            if (!inputEnabled || !pressed)
            {
                return;
            }

            dragged = true;
            Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            transform.position = new Vector3(point.x, point.y, transform.position.z);
        }

        void OnMouseUp()
        {
            if (!inputEnabled || !pressed)
            {
                return;
            }

            pressed = false;

            if (listener == null)
            {
                return;
            }

            if (!dragged)
            {
                listener.select(card);
                return;
            }

            Vector3 endPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            if (endPosition.y - beginPosition.y > MARCH_DISTANCE)
            {
                // The variant played is the one chosen for the selected card.
                if (!selected)
                {
                    listener.select(card);
                }

                listener.marched(card);
            }
            else
            {
                listener.reposition();
            }
        }
    }
}
