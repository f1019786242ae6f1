namespace SyriFen.YA3.Shutters.ACD {
    
    public partial class ACDShutterController {
        
        /// <summary>
        /// Validator for the supervisor edit dialog. The same rules as for agents, except that no
        /// supervisor is locked by the agent login: a delete (new entity null) is always allowed,
        /// adds are refused once the list has more than 8 entries, numbers must be non-empty
        /// digits, and numbers and non-empty labels must be unique, not counting the entry being
        /// edited.
        /// </summary>
        public bool ValidateOperationOnSupervisor(SyriFen.YA3.ACD.ACDEntity currentACDEntity, SyriFen.YA3.ACD.ACDEntity newACDEntity, System.Collections.ArrayList supervisors) {
            SyriFen.YA3.ACD.ACDEntity entity;
            if (((currentACDEntity != null) 
                        && (newACDEntity == null))) {
                return true;
            }
            if (((currentACDEntity == null) 
                        && (supervisors.Count > 8))) {
                return false;
            }
            if ((ACDShutterController.IsNumberic(newACDEntity.Number) == false)) {
                return false;
            }
            int i;
            for (i = 0; (i < supervisors.Count); i++) {
                entity = ((SyriFen.YA3.ACD.ACDEntity)(supervisors[i]));
                if ((object.ReferenceEquals(entity, currentACDEntity) == false)) {
                    if ((entity.Number == newACDEntity.Number)) {
                        return false;
                    }
                    if (((newACDEntity.Label.Length > 0) 
                                && (entity.Label == newACDEntity.Label))) {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
