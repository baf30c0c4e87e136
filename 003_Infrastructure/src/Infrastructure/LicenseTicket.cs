/*
 * A serializable record made only of public fields: user name, e-mail, two date limits, raw user
 * bytes, an integer running time and a state value.
 */
using Controller.Authorization.UserDTOs;
using Controller.DTOs;
using Controller.Interfaces;
using System;

using System.Linq.Expressions;

namespace Infrastructure
{
  [Serializable]
  public class LicenseTicket
  {
        public string UserName;

        public string EMail;

        public DateTime Expires;

        public byte[] UserData;

        public DateTime MaxBuild;

        public int RunningTime;

        public aep State;
  }
}
