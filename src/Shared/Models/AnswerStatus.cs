/*
 * Carries one true or false status flag of an operation.
 */
namespace Shared.Models
{
    public class AnswerStatus
    {
        public bool Status { get; set; }
    }
}
