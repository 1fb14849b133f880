/*
 * Wraps the test-run database context with create, find, delete and query operations for testers,
 * scripts, methods, states, steps, test runs, scrap units and users, plus migration helpers. Most
 * create methods take a new key from GetIndexValue and then add the entity to the context only
 * when the conditions object allows it. Lookups either load a whole table and search the local
 * cache, or search only entities the context already tracks. A test run is stored by resolving its
 * script and then walking the step-result tree from its single root. Deletes and updates only
 * change tracked state, and nothing is written until SaveContextChanges calls SaveChanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IDEA.CommonModels.Extensions;
using IDEA.CommonModels.Interfaces;
using IDEA.CommonModels.TestRuns.Transport;
using IDEA.CommonModels.Utilities;
using IDEA.Databases.Models;
using IDEA.TestRuns.DB;
using IDEA.TestRuns.DB.Helpers;
using Microsoft.EntityFrameworkCore;
using MySql.EntityFrameworkCore.Extensions;

namespace IDEA.TestRuns.Services;

public class TestRunDatabaseService : TestRunDbContext, ITEUserManager
{
    /// <summary>
    /// Command timeout for the context that GenerateContextFromOptions builds for migrations. Ten
    /// minutes becomes 600 seconds.
    /// </summary>
    private const int _migrationTimeoutInMinutes = 10;

    public TestRunDatabaseService()
    {
    }

    /// <summary>
    /// Passes the options straight to the base context, so the caller picks the provider and
    /// connection.
    /// </summary>
    public TestRunDatabaseService(DbContextOptions options) : base(options)
    {
    }

    /// <summary>
    /// Asks GetIndexValue for a new index for ServerTestRun. CreateTestRun draws from the same
    /// counter.
    /// </summary>
    internal int NextPanelRunId()
    {
        return GetIndexValue<ServerTestRun>(true);
    }

    internal int NextPanelStepId()
    {
        return GetIndexValue<ServerStepResult>(true);
    }

    /// <summary>
    /// Searches only the scripts the context already tracks and does not query the database. On a
    /// miss it creates a script with default conditions, which also adds it to the context.
    /// </summary>
    internal ServerScript ResolvePanelScript(string name)
    {
        return Scripts.Local.FirstOrDefault(item => item.Name == name) ?? CreateScript(name);
    }

    /// <summary>
    /// Matching uses AreEquivalentTesters, so a tracked tester whose serial number and name differ
    /// only in case or surrounding spaces is reused instead of duplicated.
    /// </summary>
    internal Tester ResolvePanelTester(ITesterDefinition tester)
    {
        return Testers.Local.FirstOrDefault(item => AreEquivalentTesters(item, tester)) ?? CreateTester(tester);
    }

    internal ServerMethod ResolvePanelMethod(string name)
    {
        return Methods.Local.FirstOrDefault(item => item.Name == name) ?? CreateMethod(name);
    }

    internal ServerState ResolvePanelState(string name)
    {
        return States.Local.FirstOrDefault(item => item.Name == name) ?? CreateState(name);
    }

    /// <summary>
    /// Builds a context with the parameterless constructor and turns off save validation and
    /// automatic change detection. Proxy creation is switched off only when enableProxy is false;
    /// otherwise it keeps its default.
    /// </summary>
    public static TestRunDatabaseService GetLazyLoadedDatabase(bool enableProxy = false)
    {
        var context = new TestRunDatabaseService();
        context.Configuration.LazyLoadingEnabled = true;
        context.Configuration.ValidateOnSaveEnabled = false;
        context.Configuration.AutoDetectChangesEnabled = false;
        if (!enableProxy) context.Configuration.ProxyCreationEnabled = false;
        return context;
    }

    /// <summary>
    /// GetTester loads the whole tester table first, so the duplicate check covers stored rows and
    /// not just tracked ones.
    /// </summary>
    public Tester GetOrRegisterTester(ITesterDefinition testerDescriptor, DbNameAddConditions conditions = null)
    {
        var tester = GetTester(testerDescriptor);
        if (tester != null) return tester;

        return CreateTester(testerDescriptor, conditions);
    }

    /// <summary>
    /// Null Name, SerialNumber or ProductionLine values become empty strings, and all three are
    /// trimmed. The tester's key comes from GetIndexValue before any of this.
    /// </summary>
    private Tester CreateTester(ITesterDefinition testerDescriptor, DbNameAddConditions conditions = null)
    {
        if (testerDescriptor == null)
            throw new ArgumentNullException(nameof(testerDescriptor));

        var tester = new Tester(testerDescriptor, GetIndexValue<Tester>(true));
        tester.Name = tester.Name?.Trim() ?? string.Empty;
        tester.SerialNumber = tester.SerialNumber?.Trim() ?? string.Empty;
        tester.ProductionLine = tester.ProductionLine?.Trim() ?? string.Empty;

        if (conditions == null) conditions = DbNameAddConditions.DefaultConditions;
        // With ValidateName set, SetValidName checks the new tester's name against the testers in
        // the local cache.
        if (conditions.ValidateName)
            Testers.Local.SetValidName(tester);
        if (conditions.AddToDbContext)
            Testers.Add(tester);
        return tester;
    }

    public bool ContainsTester(ITesterDefinition descriptor)
    {
        return GetTester(descriptor) != null;
    }

    /// <summary>
    /// Loads every tester into the local cache, then returns the first one that matches, or null if
    /// none does.
    /// </summary>
    public Tester GetTester(ITesterDefinition descriptor)
    {
        if (descriptor == null)
            throw new ArgumentNullException(nameof(descriptor));
        Testers.Load();
        if (Testers.Local.Count == 0)
            return null;
        return Testers.Local.FirstOrDefault(m => AreEquivalentTesters(m, descriptor));
    }

    /// <summary>
    /// Both serial number and name must be equal after trimming and ignoring case. For example, "
    /// ab1 " matches "AB1". A null other throws, and it is the only argument checked for null.
    /// </summary>
    private static bool AreEquivalentTesters(ITesterDefinition tester, ITesterDefinition other)
    {
        if (other == null)
            throw new ArgumentNullException(nameof(other));
        return string.Equals(other.SerialNumber.Trim(), tester.SerialNumber.Trim(),
            StringComparison.OrdinalIgnoreCase) && string.Equals(other.Name.Trim(), tester.Name.Trim(), 
            StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Loads all testers and filters them in memory. Each non-empty argument adds an exact,
    /// case-sensitive condition, and the conditions combine with AND. If all three are null or
    /// empty, every tester is returned.
    /// </summary>
    public List<Tester> GetTesters(string name = null, string productionLine = null,
        string serialNumber = null)
    {
        Testers.Load();
        var query = Testers.Local.ToList();
        if (!string.IsNullOrEmpty(name)) query = query.Where(tester => tester.Name.Equals(name)).ToList();
        if (!string.IsNullOrEmpty(productionLine))
            query = query.Where(tester =>
                tester.ProductionLine.Equals(productionLine)).ToList();
        if (!string.IsNullOrEmpty(serialNumber)) query = query.Where(tester => tester.SerialNumber.Equals(serialNumber)).ToList();

        return query;
    }

    /// <summary>
    /// Only marks the tester for removal. The row is deleted on the next SaveContextChanges.
    /// </summary>
    public void DeleteTester(Tester testerToDelete)
    {
        if (testerToDelete == null)
            throw new ArgumentNullException(nameof(testerToDelete));

        Testers.Remove(testerToDelete);
    }

    /// <summary>
    /// Looks up by exact, case-sensitive name, and creates and adds the script only on a miss.
    /// </summary>
    public ServerScript GetOrCreateScript(string name, DbNameAddConditions conditions = null)
    {
        var script = GetScript(name);
        if (script != null) return script;

        return CreateScript(name, conditions);
    }

    /// <summary>
    /// The conditions parameter is typed DbAddConditions, and a null value falls back to
    /// DbNameAddConditions.DefaultConditions.
    /// </summary>
    private ServerScript CreateScript(string name, DbAddConditions conditions = null)
    {
        if (string.IsNullOrWhiteSpace(name))
            throw new ArgumentException("'name' cannot be null or whitespace.", nameof(name));

        var script = new ServerScript(name, GetIndexValue<ServerScript>(true));

        if (conditions == null) conditions = DbNameAddConditions.DefaultConditions;
        if (conditions.AddToDbContext)
            Scripts.Add(script);
        return script;
    }

    public ServerScript GetScript(string name)
    {
        if (string.IsNullOrWhiteSpace(name))
            throw new ArgumentException("'name' cannot be null or whitespace.", nameof(name));
        // Loads all scripts so the search covers the stored table as well as new, unsaved scripts.
        Scripts.Load();
        if (Scripts.Local.Count == 0)
            return null;
        var script = Scripts.Local.FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.Ordinal));
        if (script == null) return null;
        // Force disabled lazy loading
        Entry(script).Collection(s => s.Steps).Query().Include(s => s.Method).Include(s => s.State).Load();
        return script;
    }

    public void DeleteScript(ServerScript script)
    {
        if (script == null)
            throw new ArgumentNullException(nameof(script));

        Scripts.Remove(script);
    }

    public ServerMethod GetOrCreateMethod(string name, DbNameAddConditions conditions = null)
    {
        var method = GetMethod(name);
        if (method != null) return method;

        return CreateMethod(name, conditions);
    }

    /// <summary>
    /// Same pattern as CreateScript: reject blank names, take a new index, and add the method to
    /// the context only if the conditions allow it.
    /// </summary>
    private ServerMethod CreateMethod(string name, DbAddConditions conditions = null)
    {
        if (string.IsNullOrWhiteSpace(name))
            throw new ArgumentException("'name' cannot be null or whitespace.", nameof(name));

        var method = new ServerMethod(name, GetIndexValue<ServerMethod>(true));

        if (conditions == null) conditions = DbNameAddConditions.DefaultConditions;
        if (conditions.AddToDbContext)
            Methods.Add(method);
        return method;
    }

    /// <summary>
    /// Returns null when the table is empty or no name matches exactly, with case counted.
    /// </summary>
    public ServerMethod GetMethod(string name)
    {
        if (string.IsNullOrWhiteSpace(name))
            throw new ArgumentException("'name' cannot be null or whitespace.", nameof(name));
        Methods.Load();
        if (Methods.Local.Count == 0)
            return null;
        return Methods.Local.FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.Ordinal));
    }

    public void DeleteMethod(ServerMethod method)
    {
        if (method == null)
            throw new ArgumentNullException(nameof(method));

        Methods.Remove(method);
    }

    /// <summary>
    /// Unlike the other create methods, this one rejects only null or empty names. Both the
    /// foreign-key ids and the navigation properties are set, so the step is linked even before it
    /// is saved. Method and state may be null, which leaves their ids null.
    /// </summary>
    public ServerStep CreateStep(string name, ServerScript serverScript, ServerMethod serverMethod = null, ServerState serverState=null, DbAddConditions conditions = null)
    {
        if (string.IsNullOrEmpty(name))
            throw new ArgumentException("'name' cannot be null or empty.", nameof(name));
        if (serverScript == null)
            throw new ArgumentNullException(nameof(serverScript));
        if (conditions == null) conditions = DbNameAddConditions.DefaultConditions;
        var step = new ServerStep(name,  serverScript.Id, serverMethod?.Id, serverState?.Id, GetIndexValue<ServerStep>(true))
        {
            Script = serverScript,
            Method = serverMethod,
            State=serverState
        };
        if(conditions.AddToDbContext)
            Steps.Add(step);
        return step;
    }
    public ServerState GetOrCreateState(string name, DbNameAddConditions conditions = null)
    {
        var state = GetState(name);
        if (state != null) return state;

        return CreateState(name, conditions);
    }
    /// <summary>
    /// Follows the CreateMethod pattern for ServerState.
    /// </summary>
    private ServerState CreateState(string name, DbAddConditions conditions = null)
    {
        if (string.IsNullOrWhiteSpace(name))
            throw new ArgumentException("'name' cannot be null or whitespace.", nameof(name));

        var state = new ServerState(name, GetIndexValue<ServerState>(true));

        if (conditions == null) conditions = DbNameAddConditions.DefaultConditions;
        if (conditions.AddToDbContext) States.Add(state);
        return state;
    }
    /// <summary>
    /// Loads every state, then matches the name exactly, counting case.
    /// </summary>
    public ServerState GetState(string name)
    {
        if (string.IsNullOrWhiteSpace(name))
            throw new ArgumentException("'name' cannot be null or whitespace.", nameof(name));

        States.Load();
        if (States.Local.Count == 0) return null;

        return States.Local.FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.Ordinal));
    }
    public void DeleteState(ServerState state)
    {
        if (state == null)
            throw new ArgumentNullException(nameof(state));

        States.Remove(state);
    }

    /// <summary>
    /// Builds a run from incoming data. It checks the inputs, resolves or creates the script by
    /// name, creates the run, and then adds the step-result tree.
    /// </summary>
    public ServerTestRun CreateTestRun(Tester tester, ITETestRun testRunData,
        DbAddConditions conditions = null)
    {
        if (tester == null)
            throw new ArgumentNullException(nameof(tester));
        if (testRunData == null)
            throw new ArgumentNullException(nameof(testRunData));

        if (conditions == null)
            conditions = DbAddConditions.DefaultConditions;

        if (string.IsNullOrWhiteSpace(testRunData.ScriptName))
            throw new InvalidOperationException("Script name cannot be empty.");

        // Fills the local caches of methods and states, which the Local-only lookups in this class
        // search.
        Methods.Load();
        States.Load();

        // Called without conditions, so a script created here is always added to the context,
        // whatever conditions the run was given.
        var script = GetOrCreateScript(testRunData.ScriptName)
                     ?? throw new InvalidOperationException($"Could not find or generate a script with the name '{testRunData.ScriptName}'.");

        // The run gets the tester and script ids and navigation properties, and its own key from
        // GetIndexValue.
        var testRun = new ServerTestRun(testRunData, tester.Id, script.Id, GetIndexValue<ServerTestRun>(true))
        {
            Tester = tester,
            Script = script
        };

        if (conditions.AddToDbContext)
            TestRuns.Add(testRun);

        // Step results are created after the run exists, because each one needs testRun.Id and the
        // run's StepResults collection.
        CreateStepResults(testRun, testRunData.StepResults, script, conditions);

        return testRun;
    }

    private void CreateStepResults(ServerTestRun testRun, IEnumerable<ITEStepResult> stepResults, ServerScript script,
        DbAddConditions conditions = null)
    {
        if (testRun == null)
            throw new ArgumentNullException(nameof(testRun));
        if (stepResults == null)
            throw new ArgumentNullException(nameof(stepResults));
        if (script == null)
            throw new ArgumentNullException(nameof(script));

        // An empty result list leaves the run with no step results and is not an error.
        if (!stepResults.Any())
            return;

        // SingleOrDefault throws if more than one result has no parent, and the null check throws
        // if none does. Either way, a malformed tree ends in InvalidOperationException.
        var rootRes = stepResults.SingleOrDefault(r => r.Parent == null);
        if (rootRes == null)
            throw new InvalidOperationException("More or less than one root step result found.");

        // One generator is shared across the whole recursion, built from the script and all the
        // results.
        AddStepResultsRecursive(testRun, rootRes, new ServerStepGenerator(this, script, stepResults), conditions);
    }

    /// <summary>
    /// Walks the tree depth-first. Each result is placed in the run's flat StepResults collection
    /// and also in its parent's Children. A root with two children that each have one child gives
    /// five entries in testRun.StepResults.
    /// </summary>
    private ServerStepResult AddStepResultsRecursive(ServerTestRun testRun, ITEStepResult stepResult,
        ServerStepGenerator generator, DbAddConditions conditions, ServerStepResult parent = null)
    {
        // The generator returns the step definition for this result, and the result then refers to
        // it by id and by navigation property.
        var step = generator.GetOrCreateStep(stepResult);
        var res = new ServerStepResult(stepResult, testRun.Id, step.Id, GetIndexValue<ServerStepResult>(true))
        {
            TestRun = testRun,
            Step = step
        };
        testRun.StepResults.Add(res);
        // Only the root has no parent. Children get both the parent reference and ParentId, so the
        // hierarchy survives saving.
        if (parent != null)
        {
            res.Parent = parent;
            res.ParentId = parent.Id;
        }

        if (conditions.AddToDbContext)
            StepResults.Add(res);

        if (stepResult.Children == null || !stepResult.Children.Any())
            return res;
        foreach (var child in stepResult.Children)
            res.Children.Add(AddStepResultsRecursive(testRun, child, generator, conditions, res));
        return res;
    }

    /// <summary>
    /// Returns every run whose serial code equals the trimmed argument, along with each run's step
    /// results. GetTestRuns compares serial codes exactly, so case and inner spaces must match what
    /// is stored.
    /// </summary>
    public FullTestRunQueryResponse GetUnitTestRuns(string serialCode)
    {
        if (string.IsNullOrWhiteSpace(serialCode))
            throw new ArgumentException("'serialCode' cannot be null or whitespace", nameof(serialCode));

        serialCode = serialCode.Trim();
        var query = new TestRunQueryRequest
        {
            ComplexConditions = new TestRunFilterConditions(null, null, null)
            {
                SerialCode = serialCode
            }
        };
        var serverTestRuns = GetTestRuns(query);
        var completeTestRunQueryResults = new List<CompleteTestRunQueryResult>();
        foreach (var testRun in serverTestRuns)
        {
            completeTestRunQueryResults.Add(new CompleteTestRunQueryResult
            {
                TestRun = new TestRunQueryResult(testRun), StepResults =
                    new StepResultQueryResponse(testRun.StepResults.ToList())
            });
        }

        return new FullTestRunQueryResponse(completeTestRunQueryResults);
    }

    /// <summary>
    /// Gets the last failed test run associated with the given unit serial code.
    /// </summary>
    /// <param name="serialCode">The unit's serial code.</param>
    /// <returns>An instance of a <see cref="TestRunQueryResult"/> containing the desired results or null if no test run was found.</returns>
    public TestRunQueryResult GetLastFailedTestRun(string serialCode)
    {
        return GetLastTestRun(serialCode, false);
    }

    /// <summary>
    /// Gets the last successfully passed test run associated with the given unit serial code.
    /// </summary>
    /// <param name="serialCode">The unit's serial code.</param>
    /// <returns>An instance of a <see cref="TestRunQueryResult"/> containing the desired results or null if no test run was found.</returns>
    public TestRunQueryResult GetLastPassedTestRun(string serialCode)
    {
        return GetLastTestRun(serialCode, true);
    }

    /// <summary>
    /// Gets the last test run associated with the given unit serial code.
    /// </summary>
    /// <param name="serialCode">The unit's serial code.</param>
    /// <param name="result">The desired test result for the query.</param>
    /// <returns>An instance of a <see cref="TestRunQueryResult"/> containing the desired results or null if no test run was found.</returns>
    public TestRunQueryResult GetLastTestRun(string serialCode, bool result)
    {
        if (string.IsNullOrWhiteSpace(serialCode))
            throw new ArgumentException("'serialCode' cannot be null or whitespace", nameof(serialCode));

        serialCode = serialCode.Trim();
        var serverTestRun =
            TestRuns.Where(tr => tr.Passed.Equals(result) && string.Equals(tr.SerialCode.Trim(), serialCode))
                .OrderByDescending(tr => tr.StartTime).FirstOrDefault();
        if (serverTestRun == null)
            return null;
        return new TestRunQueryResult(serverTestRun);
    }

    /// <summary>
    /// Loads all runs into memory and narrows the list one filter at a time. An argument error is
    /// thrown inside the try, so it is logged and rethrown like any other failure.
    /// </summary>
    public List<ServerTestRun> GetTestRuns(TestRunQueryRequest queryRequest)
    {
        try
        {
            if (queryRequest == null)
                throw new ArgumentNullException(nameof(queryRequest));
            var query = TestRuns.ToList();

            var initialDateTime = queryRequest.DateFrom;
            // One day is added so DateTo counts as a whole day. A DateTo at midnight of day D
            // becomes midnight of D+1, so runs ending any time on D pass the EndTime check.
            var finalDateTime = queryRequest.DateTo?.AddDays(1);
            if (initialDateTime.HasValue)
                query = query.Where(tr => tr.StartTime.CompareTo(initialDateTime) >= 0).ToList();

            if (finalDateTime.HasValue)
                query = query.Where(tr => tr.EndTime.CompareTo(finalDateTime) <= 0).ToList();

            // With no complex conditions, the defaults from TestRunFilterConditions apply.
            var filterConditions = queryRequest.ComplexConditions ?? TestRunFilterConditions.DefaultTestRunConditions;

            if (filterConditions.ResultType != TestResultType.Any)
            {
                // TestResultType.Any skips this filter. Pass keeps only passed runs, and any other
                // type keeps only failed ones.
                var desiredResult = filterConditions.ResultType == TestResultType.Pass;
                query = query.Where(tr => tr.Passed == desiredResult).ToList();
            }

            if (!string.IsNullOrWhiteSpace(filterConditions.ModelName))
                query = query.Where(tr => filterConditions.ModelName.Equals(tr.ScriptName)).ToList();

            if (!string.IsNullOrWhiteSpace(filterConditions.SerialCode))
                query = query.Where(tr => filterConditions.SerialCode.Equals(tr.SerialCode)).ToList();

            var desiredTester = filterConditions.Tester;
            if (filterConditions.Tester != null)
            {
                // The tester filter goes through GetTesters with the tester's name, line and
                // serial number. Empty fields there act as wildcards, so several testers can
                // match, and runs from any of them are kept.
                var testersQuery = GetTesters(desiredTester.Name, desiredTester.ProductionLine,
                    desiredTester.SerialNumber);
                if (testersQuery != null && testersQuery.Count > 0)
                {
                    var desiredTestersIds = testersQuery.Select(t => t.Id).ToHashSet();
                    query = query.Where(tr => desiredTestersIds.Contains(tr.TesterId)).ToList();
                }
                else
                {
                    // If no tester matches, this filter is dropped and the list is not emptied, so
                    // the caller gets results with no tester restriction.
                    Console.WriteLine(
                        "Could not define a valid tester with the given data. Tester filter is omitted.");
                }
            }

            return query;
        }
        catch (Exception e)
        {
            Console.WriteLine($@"An error occurred getting test runs results: {e.Message}");
            throw;
        }
    }

    /// <summary>
    /// Marks the run for removal. The delete happens on the next save.
    /// </summary>
    public void DeleteTestRun(ServerTestRun testRunToDelete)
    {
        if (testRunToDelete == null)
            throw new ArgumentNullException(nameof(testRunToDelete));

        TestRuns.Remove(testRunToDelete);
    }

    /// <summary>
    /// The barcode is trimmed before it is stored. A null conditions falls back to
    /// DbAddConditions.DefaultConditions.
    /// </summary>
    public Scrap CreateScrapUnit(DateTime dateTime, string barcode, DbAddConditions conditions = null)
    {
        if (string.IsNullOrWhiteSpace(barcode))
            throw new ArgumentException("'barcode' cannot be null or whitespace.", nameof(barcode));

        if (conditions == null) conditions = DbAddConditions.DefaultConditions;
        barcode = barcode.Trim();
        var scrapUnit = new Scrap(dateTime, barcode, GetIndexValue<Scrap>(true));
        if (conditions.AddToDbContext) ScrapUnits.Add(scrapUnit);
        return scrapUnit;
    }

    /// <summary>
    /// A substring match against stored barcodes, after trimming the chunk. For example, "123"
    /// matches a stored "X12345".
    /// </summary>
    public bool IsScrapUnit(string barcodeChunk)
    {
        if (string.IsNullOrWhiteSpace(barcodeChunk))
            throw new ArgumentException("'barcodeChunk' cannot be null or whitespace.", nameof(barcodeChunk));
        barcodeChunk = barcodeChunk.Trim();
        return ScrapUnits.Any(su => su.Barcode.Contains(barcodeChunk));
    }

    /// <summary>
    /// Returns every scrap unit whose barcode contains the trimmed chunk. A blank chunk throws
    /// instead of matching everything.
    /// </summary>
    public ScrapUnitQueryResponse GetScrapUnits(ScrapUnitQueryRequest scrapQueryRequest)
    {
        if (scrapQueryRequest == null)
            throw new ArgumentNullException(nameof(scrapQueryRequest));
        if (string.IsNullOrWhiteSpace(scrapQueryRequest.BarcodeChunk))
            throw new ArgumentException("'Barcode string cannot be null or whitespace.", nameof(scrapQueryRequest));
        return new ScrapUnitQueryResponse(
            ScrapUnits.Where(su => su.Barcode.Contains(scrapQueryRequest.BarcodeChunk.Trim())).ToList());
    }

    public void DeleteScrapUnit(Scrap scrapUnit)
    {
        if (scrapUnit == null)
            throw new ArgumentNullException(nameof(scrapUnit));

        ScrapUnits.Remove(scrapUnit);
    }

    /// <summary>
    /// The new id is written into userData itself, so the caller's object is changed. If userData
    /// already is a ServerUser, that same object is used; otherwise a ServerUser is built from it.
    /// </summary>
    public ServerUser CreateUser(ITEUser userData, DbNameAddConditions conditions = null)
    {
        if (userData == null)
            throw new ArgumentNullException(nameof(userData));

        if (conditions == null)
            conditions = DbNameAddConditions.DefaultConditions;
        userData.Id = GetIndexValue<ServerUser>(isRequestingNewIndex: true);
        var newUser = userData as ServerUser ?? new ServerUser(userData);

        // Name validation checks only the users the context already tracks, because Users is not
        // loaded here.
        if (conditions.ValidateName)
            newUser.Name = NameDataUtlities.GetValidName(Users.Local.Select(u => u.Name), userData.Name);

        if (conditions.AddToDbContext)
            Users.Add(newUser);
        return newUser;
    }

    public void RemoveUser(ServerUser userToRemove)
    {
        if (userToRemove == null)
            throw new ArgumentNullException(nameof(userToRemove));

        Users.Remove(userToRemove);
    }

    /// <summary>
    /// Runs CreateUser with default conditions and discards the result.
    /// </summary>
    public void CreateIUser(ITEUser newUser)
    {
        CreateUser(newUser);
    }

    /// <summary>
    /// Does nothing when no user has this id, unlike UpdateUserData, which throws.
    /// </summary>
    public void RemoveIUser(int userId)
    {
        var user = Users.Find(userId);
        if (user != null)
            RemoveUser(user);
    }

    public List<ITEUser> GetUsers()
    {
        return Users.ToList<ITEUser>();
    }

    /// <summary>
    /// Find returns the tracked entity, so the SetData changes are written by a later
    /// SaveContextChanges.
    /// </summary>
    public void UpdateUserData(ITEUser newData)
    {
        if (newData == null)
            throw new ArgumentNullException(nameof(newData));

        var user = Users.Find(newData.Id)
                   ?? throw new InvalidOperationException($"Could not find a valid user with Id \"{newData.Id}\"");

        user.SetData(newData);
    }

    /// <summary>
    /// This is the only place in this class that saves. Every create, delete and update above stays
    /// in memory until it is called.
    /// </summary>
    public void SaveContextChanges()
    {
        SaveChanges();
    }

    #region Conn Config
    /// <summary>
    /// Logs each migration that was applied as a warning. Any failure is caught and logged, so
    /// callers go on even when migrations could not be checked.
    /// </summary>
    public static void ApplyPendingMigrations()
    {
        try
        {
            var migrationsApplied = ApplyPendingMigrationsBase();
            foreach (var migration in migrationsApplied)
                Serilog.Log.Warning("Migration '{DbMigration}' was applied", migration);
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Could not check test run DB migrations.");
        }
    }

    /// <summary>
    /// Builds its own short-lived context and disposes it before returning. A null count gives 0.
    /// </summary>
    public static int GetPendingMigrationsCount()
    {
        using TestRunDbContext context = GenerateContextFromOptions();
        if (context == null)
            return 0;
        var pendingMigrations = context.Database.GetPendingMigrations();
        return pendingMigrations?.Count() ?? 0;
    }

    /// <summary>
    /// Calls Migrate only when something is pending, and returns the pending names so the caller
    /// can log them.
    /// </summary>
    private static IEnumerable<string> ApplyPendingMigrationsBase()
    {
        using TestRunDbContext context = GenerateContextFromOptions();
        IEnumerable<string> pendingMigrations = context.Database.GetPendingMigrations();
        if (pendingMigrations.Any())
            context.Database.Migrate();
        return pendingMigrations;
    }

    /// <summary>
    /// Builds a new MySQL context from the ConnSettingNameStr connection string, with the extended
    /// command timeout so long migrations can finish. It does not use this instance's options.
    /// </summary>
    private static TestRunDbContext GenerateContextFromOptions()
    {
        string connectionString = GetConnectionString(ConnSettingNameStr);
        DbContextOptionsBuilder<TestRunDbContext> builder = new DbContextOptionsBuilder<TestRunDbContext>();
        builder.UseMySQL(connectionString, options =>
        {
            options.CommandTimeout((int)TimeSpan.FromMinutes(_migrationTimeoutInMinutes).TotalSeconds);
        });
        return new TestRunDbContext(builder.Options);
    }
    #endregion
}
