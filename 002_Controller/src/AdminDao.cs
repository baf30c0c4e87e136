/*
 * Declares the AdminDao type, which AdminHandler creates; it has no members.
 */
using Domain;
using System.Web.Management;

public class AdminDao
{
}
