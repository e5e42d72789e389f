/*
 * An Evolution agent (user). DatabaseContext.CurrentAgent only tells whether one is set.
 */
namespace RenmeRix.Evolution
{
    public class Agent
    {
    }
}
