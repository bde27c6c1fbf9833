/*
 * Phase responses: one carries a list of phases, and two each carry a single phase in a field
 * named phase.
 */
using System;
using System.Collections.Generic;
using PrivaNia.Communication.Model;

namespace PrivaNia.Communication.Responses
{
    [Serializable]
    public class GetPhasesResponse : Response
    {
        public List<Phase> phases;
    }

    [Serializable]
    public class GetPhaseResponse : Response
    {
        public Phase phase;
    }

    [Serializable]
    public class PhaseResponse : Response
    {
        public Phase phase;
    }
}
