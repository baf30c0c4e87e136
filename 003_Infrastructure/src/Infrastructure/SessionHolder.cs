/*
 * Bundles a seed, a fingerprint holder and a hash state, all readonly and assignable only at
 * construction, with one mutable counter.
 */
using Controller.Authorization.UserDTOs;
using Controller.DTOs;
using Controller.Interfaces;

using System.Linq.Expressions;
using Domain.Entities;

namespace Infrastructure
{
  public class SessionHolder
  {
         private readonly int seed;
         private readonly FingerprintHolder fingerprint;
         /// <summary>
         /// Only counter lacks readonly, so it is the one field that can change after construction.
         /// </summary>
         private int counter;
         private readonly HashState hashState;
  }
}
