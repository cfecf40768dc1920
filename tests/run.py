#!/usr/bin/env python3
# Builds the project, serves the example site and drives its tool pane over HTTP as a browser does.
import os, re, signal, subprocess, sys, time, urllib.parse, urllib.request

EXAMPLE = os.path.join(os.path.dirname(os.path.dirname(os.path.abspath(__file__))), "example")
results = []


def get(path=""):
    return urllib.request.urlopen("http://127.0.0.1:8080/" + path).read().decode()


def submit(page, list_name, poll=None):
    """Posts the tool pane back with ListName typed in (and a poll chosen), as its OK button does."""
    fields = dict(re.findall(r'name="(__\w+)" id="\w+" value="([^"]*)"', page), ListName=list_name, PollID="1", OK="OK")
    if poll:
        fields[re.search(r'<select name="([^"]+)"', page).group(1)] = poll
    return urllib.request.urlopen("http://127.0.0.1:8080/Default.aspx", urllib.parse.urlencode(fields).encode()).read().decode()


def options(page):
    return re.findall(r'<option[^>]*>([^<]*)</option>', page)


def check(name, ok):
    results.append(bool(ok))
    print(("ok   " if ok else "FAIL ") + name)


def write(name, text):
    with open(os.path.join(EXAMPLE, name), "w") as f:
        f.write(text)


def serve(checks):
    """Runs checks against the example site, started for them and stopped by its process id."""
    server = subprocess.Popen([os.path.join(EXAMPLE, "start")], start_new_session=True)
    try:
        for _ in range(60):
            try:
                page = get()
                break
            except OSError:
                time.sleep(1)
        checks(page)
    except Exception as error:
        check("%s: %r" % (checks.__name__, error), False)
    finally:
        os.killpg(server.pid, signal.SIGTERM)
        server.wait()


def defaults(page):
    check("lists the polls and dynamic", options(page) == ["Favourite colour", "Best weekday", "Lunch place", "dynamic"])
    page = submit(page, "QuickPolls", "Best weekday")
    check("OK saves the poll, the reload selects it",
          "Poll held: Best weekday" in page and '<option selected="selected" value="Best weekday">' in page)

    write("_layouts/AESurveyLog1.csv", "poll,vote\n")
    try:
        link = re.search(r"href='/(_layouts/AESurveyLog1\.csv\?c=\d+)' target=_blank>Open Log File", get())
        check("log link only when the log exists", "Open Log File" not in page and link and get(link.group(1)) == "poll,vote\n")
    finally:
        os.remove(os.path.join(EXAMPLE, "_layouts/AESurveyLog1.csv"))

    page = submit(page, "Nothing")
    check("missing list shows the message, AEtrace=1 the error text",
          "List not found!" in page and "does not exist" not in page and ":List 'Nothing' does not exist" in get("?AEtrace=1"))

    page = submit(page, "QuickPolls/scope=site")
    check("/scope=site reads the current web's list", options(page) == ["Team outing"])
    check("the part after ':' is dropped", "dynamic" in options(submit(page, "QuickPolls:x")))


def configured(page):
    page = submit(page, "QuickPolls/scope=site")
    check("AEQP_RootURL takes precedence over /scope=site", "dynamic" in options(page))
    check("AEQP_LogSiteCollection puts the site's URL into the log name", "/_layouts/AESurveyLog1-.csv?c=" in page)


subprocess.run(["dotnet", "build", "-v", "q", "-nologo"], cwd=os.path.dirname(EXAMPLE), check=True)
serve(defaults)
with open(os.path.join(EXAMPLE, "web.config")) as f:
    config = f.read()
try:
    write("web.config", config.replace('"AEQP_LogSiteCollection" value="0"', '"AEQP_LogSiteCollection" value="1"')
          .replace('"AEQP_RootURL" value=""', '"AEQP_RootURL" value="http://localhost/"'))
    write("_layouts/AESurveyLog1-.csv", "")
    serve(configured)
finally:
    os.remove(os.path.join(EXAMPLE, "_layouts/AESurveyLog1-.csv"))
    write("web.config", config)
print("%d passed, %d failed" % (results.count(True), results.count(False)))
sys.exit(0 if all(results) else 1)
