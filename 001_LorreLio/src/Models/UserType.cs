/*
 * Landlord is 0 and the default, Agent 1, Clerk 2.
 */
namespace LorreLio.Models
{
    public enum UserType
    {
        Landlord, 
        Agent, 
        Clerk
    }
}
