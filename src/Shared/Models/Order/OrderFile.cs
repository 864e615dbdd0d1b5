/*
 * Wraps either an order photo or a document; each constructor sets Type to match what it receives
 * and leaves the other content property null.
 */
using Shared.Models.Common;

namespace Shared.Models.Order
{
    public class OrderFile
    {
        /// <summary>
        /// The setters are private, so Type and its content are fixed by the constructor and cannot
        /// be changed from outside the class.
        /// </summary>
        public OrderFileType Type { get; private set; }
        public OrderPhoto Photo { get; private set; }
        public DocumentForm Document { get; private set; }

        public OrderFile(OrderPhoto photo)
        {
            Type = OrderFileType.Photo;
            Photo = photo;
        }

        public OrderFile(DocumentForm document)
        {
            Type = OrderFileType.Document;
            Document = document;
        }
    }
}
