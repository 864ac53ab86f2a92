// Stands in for the web API's Checklist controller actions behind a shift's list of checklists:
// start a checklist from one of the shift's templates (new ids from 550) and delete one (seed
// section "ShiftChecklists" in Data/shiftdetails.json, kept for the run). The routes are the
// general checklists' (GeneralChecklistActions), which hand a shift's checklist on to these.
using System.Linq;
using RennoNia.Models.Checklist;
using RennoNia.Models.Core;

namespace RennoNiaServer
{
    public static class ChecklistListActions
    {
        public static Reply CreateShiftChecklist(Context ctx, CreateChecklistRequest request)
        {
            var shift = ShiftDetailsActions.CrewShift(ctx, request?.ShiftId);
            var template = shift?.ChecklistTemplateItems?.FirstOrDefault(t => t.ChecklistTemplate.Id == request.ChecklistTemplateId);
            if (template == null)
            {
                return Actions.Fail(shift == null ? "Shift not found." : "The checklist template is not used on this shift.");
            }
            var checklists = ShiftDetailsActions.Checklists(ctx);
            var id = checklists.Select(c => c.ChecklistId ?? 0).Where(i => i >= 550).DefaultIfEmpty(549).Max() + 1;
            var checklist = new ShiftChecklist
            {
                Checklist = new LinkedItem { Id = id, Name = template.ChecklistTemplate.Name, Entity = "Checklist" },
                ChecklistId = id,
                ChecklistTemplateId = request.ChecklistTemplateId,
                ChecklistTemplateTitle = template.ChecklistTemplate.Name,
                ShiftId = request.ShiftId,
                StartDateTime = request.StartDateTime,
                CreatedByEmployeeId = ctx.EmployeeId,
                CreatedByEmployeeName = (string)ctx.User["EmployeeName"],
                CreatedByMe = true
            };
            checklists.Add(checklist);
            return Actions.Ok(checklist);
        }

        public static Reply DeleteShiftChecklist(Context ctx, LinkedItem request)
        {
            var checklists = ShiftDetailsActions.Checklists(ctx);
            var checklist = checklists.FirstOrDefault(c => c.ChecklistId == request?.Id);
            var shift = ShiftDetailsActions.CrewShift(ctx, checklist?.ShiftId);
            if (shift == null)
            {
                return Actions.Fail("Checklist not found.");
            }
            // As the app's rule: a supervisor, or a team leader of a shift without one.
            var me = shift.Crew.First(c => c.EmployeeId == ctx.EmployeeId);
            if (!me.Supervisor && !(me.TeamLeader && !shift.Crew.Any(c => c.Supervisor)))
            {
                return Actions.Fail("Only a supervisor or team leader can delete a checklist.");
            }
            if (!string.IsNullOrEmpty(checklist.FinishDateTime))
            {
                return Actions.Fail("A submitted checklist cannot be deleted.");
            }
            checklists.Remove(checklist);
            return Actions.Ok(true);
        }
    }
}
